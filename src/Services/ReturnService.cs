/*
 * Pairs a string result with an error message string.
 */
namespace Sollalin.Services
{
    public class ReturnService 
    {
        public string Result { get; set; }
        public string ErrorMessage { get; set; }
    }
}
