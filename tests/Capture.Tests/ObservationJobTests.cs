using System;
using System.Linq;
using System.Threading;
using CaptureApi;
using Capture.Mobile.Shared.ReadModels;
using Xunit;

namespace Capture.Tests
{
    public class ObservationJobTests
    {
        /// <summary>Signs in as Sarah Green and opens a new observation from the menu.</summary>
        static AppSession NewObservation(string pickDir = null)
        {
            var app = new AppSession(pickDir).SignIn();
            app.Do("menu", "Create observation");
            app.Do("tap Create observation", "created a draft post", "[Publish]");
            return app;
        }

        /// <summary>Waits until the server's only post of Sarah's (none is seeded) meets the condition (the write queue sends on its own time).</summary>
        static PostDetail Held(AppSession app, Func<PostDetail, bool> condition)
        {
            for (var until = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < until; Thread.Sleep(200))
                lock (app.Store)
                {
                    var post = app.Store.Organisations[0].Posts.SingleOrDefault(p => p.CreatedByUserDisplayName == "Sarah Green");
                    if (post != null && condition(post))
                        return post;
                }
            lock (app.Store)
                throw new Xunit.Sdk.XunitException("The server never held that post. Served:\n" + string.Join("\n", app.Store.Served) + "\nOutput:\n" + app.Output);
        }

        [Fact]
        public void SavedObservationReachesTheServerWithEachField()
        {
            using (var app = NewObservation())
            {
                app.Send("type BorderedEntry = Sand play").Send("type BorderedEditor #1 = Built a castle").Send("type BorderedEditor #2 = Try water");
                app.Do("type Date Recorded = 01/12/2026", "{BorderedEditor} Try water", "date 01/12/2026");
                app.Do("tap Save", "Observation saved.");

                var post = Held(app, p => p.NextSteps == "Try water" && p.DateRecorded.Day == 1);
                Assert.Equal(("Sand play", "Built a castle"), (post.Title, post.Notes));
                lock (app.Store)
                    Assert.True(app.Store.Served.IndexOf("POST post/{id}") < app.Store.Served.IndexOf("PUT post/{id}/title"));
            }
        }
    }
}
