/*
 * Tests the AI web module against a LocalPeer that records each request and answers it through a
 * handler. Services sets the peer up as the process's web proxy and initialises the module with
 * the dev environment and fixed credentials (user 7, token AT, key KEY). Each test then starts a
 * request and pumps frames with UcPeer.RunFramesUntil until its callback fires. Requests sit in
 * peer.Requests in arrival order, so tests check paths, Host headers and bodies by index.
 */
using AIWebComponent;
using Tests.PriviZoNetwork;
using Xunit;

namespace Tests.AIWebComponent
{
    public class AIWebTests
    {
        // The AI services are named hosts: the tests' peer stands in for them as the process's web proxy.
        private static LocalPeer Services(System.Func<LocalPeer.Request, System.Tuple<int, string>> handler)
        {
            // Each test disposes of the peer with using, so the proxy lasts only for that test.
            LocalPeer peer = new LocalPeer(false).AsProxy();
            peer.Handler = handler;
            AIWebModule.Instance.Initialize(new AIWebParam { env = Env.dev, appid = "", userId = "7", accessToken = "AT", macKey = "KEY" });
            return peer;
        }

        [Fact]
        public void InitializeSignsInAtTheUserCentreAndKeepsTheToken()
        {
            LocalPeer uc = UcPeer.Start();
            // Any path other than /v1.0/tokens gets a 404, so the sign-in succeeds only if the
            // module posts to that path.
            uc.Handler = r => UcPeer.Reply(r.Path == "/v1.0/tokens" ? 201 : 404,
                "{\"user_id\":\"1001\",\"access_token\":\"AT1\",\"mac_key\":\"KEY1\"}");
            bool signedIn = false;
            AIWebParam param = null;

            // The first callback reports success. The second gets the parameters filled in from
            // the token reply, and the wait is for that one.
            AIWebModule.Instance.Initialize(new AIWebParam { userName = "ai@school.example", password = "pw", organization = "ORG_X" },
                ok => signedIn = ok, p => param = p);
            UcPeer.RunFramesUntil(() => param != null);

            Assert.True(signedIn);
            Assert.Equal("1001", param.userId);
            Assert.Equal("AT1", param.accessToken);
            Assert.Equal("KEY1", param.macKey);
            // The organisation must go in the sign-in body as org_name; the check reads the last
            // request sent.
            Assert.Contains("\"org_name\":\"ORG_X\"", uc.Requests[uc.Requests.Length - 1].Body);
        }

        [Fact]
        public void QuestionOfAnAppGoesToTheCorpusAndItsIntentToTheSkillService()
        {
            // The reply is chosen by Host header. The control host answers with a service and
            // intent, and every other host returns the chat answer.
            using (LocalPeer services = Services(r => UcPeer.Reply(200, r.Headers["Host"] == "control.dev.example"
                ? "{\"service\":\"NDAI\",\"param\":{\"intent\":\"open_page\"}}" : "{\"answer\":\"done\"}")))
            {
                // With an appid set, the question goes first to the app's corpus and then to the
                // skill service.
                AIWebModule.Instance.Param.appid = "app1";
                string answer = null;

                AIWebModule.Instance.RequestAIWebServer("next page", (question, a) => answer = a);
                UcPeer.RunFramesUntil(() => answer != null);

                Assert.Equal("{\"answer\":\"done\"}", answer);
                LocalPeer.Request corpus = services.Requests[0], intent = services.Requests[1];
                // The corpus path carries both the appid and the user id 7 set up in Services.
                Assert.Equal("/v0.2.1/app/app1/user/7/chat", corpus.Path);
                Assert.Equal("{\"question\":\"next page\"}", corpus.Body);
                // The Authorization header uses MAC auth with the access token AT as its id.
                Assert.StartsWith("MAC id=\"AT\",nonce=", corpus.Headers["Authorization"]);
                Assert.Equal("cmd.dev.example", intent.Headers["Host"]);
                // The intent request sends the intent returned by the control host as
                // event_identity, along with app_id, platform and event_type 1.
                Assert.Contains("\"app_id\":\"app1\",\"platform\":\"Windows\",\"event_type\":1,\"event_identity\":\"open_page\"", intent.Body);
            }
        }

        [Fact]
        public void QuestionWithoutAnAppGetsTheChatAnswerAsASpeechIntent()
        {
            // Every host gets the same chat reply, so the only thing under test is how that reply
            // is turned into an answer.
            using (LocalPeer services = Services(r => UcPeer.Reply(200, "{\"answer\":\"Hello\"}")))
            {
                string answer = null;

                AIWebModule.Instance.RequestAIWebServer("hi", (question, a) => answer = a);
                UcPeer.RunFramesUntil(() => answer != null);

                // This question goes to /newchat, with the question and the user id as query
                // parameters.
                Assert.Equal("/newchat?question=hi&customerId=7", services.Requests[0].Path);
                // The plain chat answer comes back wrapped as a 3D_Character_Speech intent whose
                // speechText slot holds the text.
                Assert.Contains("\"intent\":\"3D_Character_Speech\",\"slots\":[{\"key\":\"speechText\",\"normValue\":\"Hello\"}]", answer);
            }
        }

        [Fact]
        public void MessageIsPushedToTheConference()
        {
            using (LocalPeer services = Services(r => UcPeer.Reply(200, "{\"ok\":true}")))
            {
                string reply = null;

                // The message's quotes must come out escaped inside push_event_msg, as the
                // expected body shows.
                AIMessageWebConnecter.SendMessageToWebServer("say \"hi\"", r => reply = r);
                UcPeer.RunFramesUntil(() => reply != null);

                LocalPeer.Request push = services.Requests[0];
                Assert.Equal("conference.dev.example", push.Headers["Host"]);
                Assert.Equal("/v0.1/c/push_events", push.Path);
                Assert.Equal("{\"push_type\":31,\"push_event_id\":1,\"push_event_msg\":\"say \\\"hi\\\"\"}", push.Body);
            }
        }

        [Fact]
        public void ConferencePollingRegistersAndDeliversThePushedEvents()
        {
            // The /create call gets the registration id R1. Every later poll returns a pushed
            // event whose message the test waits for.
            using (LocalPeer services = Services(r => UcPeer.Reply(200, r.Path.EndsWith("/create")
                ? "{\"register_id\":\"R1\"}" : "{\"res\":true,\"msg\":{\"push_event_msg\":\"slide 2\"}}")))
            {
                string message = null;
                // The callback gets each pushed event's push_event_msg text.
                AIConferencePolling polling = AIWebModule.Instance.StartAIConferencePolling(m => message = m);
                try
                {
                    UcPeer.RunFramesUntil(() => message != null);
                }
                finally
                {
                    // Disposing in finally stops the polling even if the wait assert fails.
                    polling.Dispose();
                }

                Assert.Equal("slide 2", message);
                // The second request is the first poll, and it uses the id from the registration
                // reply in its path.
                Assert.Equal("/v0.1/visitor/push_events/R1", services.Requests[1].Path);
            }
        }

        [Fact]
        public void FeedbackIsPostedAndObjectStoreKeysAreRead()
        {
            // The feedback POST gets success and the object-store read gets an empty item list.
            using (LocalPeer services = Services(r => UcPeer.Reply(200, r.Method == "POST" ? "{\"result\":\"success\"}" : "{\"items\":[]}")))
            {
                bool? sent = null;
                string keys = null;

                // The items string "[1]" appears in the posted body as a raw JSON array, not as a
                // quoted string.
                AIWebModule.Instance.CreateFeedback("greet", "hello", "[1]", ok => sent = ok);
                new AiObjectStoreRequest { _ComponentId = "c1", _ObjectId = "o1" }.DoRequest(k => keys = k);
                // The two requests run side by side, so the wait lasts until both callbacks have
                // fired.
                UcPeer.RunFramesUntil(() => sent != null && keys != null);

                Assert.True(sent);
                // The POST is found by method rather than by index, so the check does not depend
                // on which request reached the peer first.
                Assert.Equal("{\"intent\": \"greet\",\"answer\": \"hello\",\"items\":[1]}", System.Array.Find(services.Requests, r => r.Method == "POST").Body);
                // The object-store callback gets the raw response body.
                Assert.Equal("{\"items\":[]}", keys);
            }
        }
    }
}
