/*
 * Wrapper whose result list holds the tickets from a response.
 */
using System.Collections.Generic;

namespace Sollalin.Models
{
    public class TicketResult
    {
        public List<Ticket> result {get;set;}
    }
}
