/*
 * Keeps a local SQLite store of the signed-in user, one token, chat messages and weather entries,
 * using a connection the platform supplies when the singleton is built. Every read and write runs
 * under one static lock so that calls from different threads don't interleave. All access goes
 * through null-conditional calls, so with no connection reads return null and writes do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Sollalin.Interfaces;
using Sollalin.Models;
using SQLite;
using Xamarin.Forms;

namespace Sollalin.Services
{
    public class CacheService : Singleton<CacheService>
    {
        SQLiteConnection database;
        static readonly object locker = new object();

        public CacheService()
        {
            database = DependencyService.Get<ISQLite>().GetConnection();
            // Tables are created up front so later queries find them; for a table that already
            // exists, sqlite-net keeps its rows.
            database?.CreateTable<User>();
            database?.CreateTable<TokenModel>();
            database?.CreateTable<ChatMessageModel>();
            database?.CreateTable<WeatherModel>();
        }

        public void ClearCache()
        {
            lock(locker)
            {
                // Clears the user and the chat history but leaves the stored token and the weather
                // rows.
                database?.DeleteAll<User>();
                database?.DeleteAll<ChatMessageModel>();
            }
        }

        public void ClearVirtualAgentCache()
        {
            lock(locker)
            {
                database?.DeleteAll<ChatMessageModel>();
            }
        }

        public User GetUserLogin()
        {
            lock(locker)
            {
                return database?.Table<User>()?.FirstOrDefault();
            }
        }

        public void SaveUserLogin(User user)
        {
            if (user == null) return;
            lock(locker)
            {
                // Deleting before inserting keeps at most one user row, the one GetUserLogin reads
                // back.
                database?.DeleteAll<User>();
                database?.Insert(user);
            }
        }

        public void StoreToken(string token_id)
        {
            lock(locker)
            {
                // The token table follows the same single-row rule; GetToken returns null when it
                // is empty.
                database?.DeleteAll<TokenModel>();
                database?.Insert(new TokenModel()
                {
                    TokenId = token_id
                });
            }
        }
        public string GetToken()
        {
            lock(locker)
            {
                return database?.Table<TokenModel>()?.FirstOrDefault()?.TokenId;
            }
        }

        public List<ChatMessageModel> GetChatbotMessages()
        {
            lock(locker)
            {
                return database?.Table<ChatMessageModel>().ToList();
            }
        }

        public void StoreChatbotMessage(ChatMessageModel chatMessageModel)
        {
            lock(locker)
            {
                // Messages are only appended here; in this class, ClearCache and
                // ClearVirtualAgentCache are the only calls that remove them.
                database?.Insert(chatMessageModel);
            }
        }

        public List<WeatherModel> GetWeather()
        {            
            lock(locker)
            {
                return database?.Table<WeatherModel>().ToList();
            }
        }

        public void StoreWeather(WeatherModel weatherModel)
        {
            lock(locker)
            {
                database?.Insert(weatherModel);
            }
        }
    }
}
