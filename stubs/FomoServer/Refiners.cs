// Stand-in for the backend's filter preset routes (/refiners/*): each user's presets kept in memory.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Linq;
using telrizo.FOMO.Core.DTO;

namespace FomoServer
{
    internal class Refiners
    {
        readonly Dictionary<long, RefinerSetData> sets = new Dictionary<long, RefinerSetData>();

        RefinerSetData[] Of(long userId) { lock (sets) return sets.Values.Where(p => p.UserID == userId).OrderBy(p => p.Id).ToArray(); }

        /// <summary>
        /// Keeps each sent preset that is new or of a higher version than the stored one, and answers
        /// every preset of the users that sent them.
        /// </summary>
        public RefinerSetData[] Sync(RefinerSetData[] sent)
        {
            sent = sent ?? new RefinerSetData[0];
            lock (sets)
                foreach (var p in sent)
                    if (!sets.TryGetValue(p.Id, out var old) || p.Version > old.Version)
                        sets[p.Id] = p;
            return sent.Select(p => p.UserID).Distinct().SelectMany(Of).ToArray();
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/refiners/get_by_user_id", (HttpContext c) => Server.Json(Of(Server.QLong(c, "user_id"))));
            app.MapPost("/refiners/sync_with_client", async c =>
                await Server.Json(Sync(await Server.Body<RefinerSetData[]>(c))).ExecuteAsync(c));
        }
    }
}
