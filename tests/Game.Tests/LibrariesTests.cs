/*
 * Checks two integrations on a reset engine. A push notification delivered after the first frame
 * reaches Messenger listeners as the pnsNotification event. A cross-promotion JSON object is read
 * into config and per-language models, and each model's parsedCode reflects how much of it was
 * found.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LibrariesTests
	{
		[Fact]
		public void PushNotification_BroadcastAsPnsNotification()
		{
			EngineHost.Reset();
			Assert.NotNull(AppPushController.Instance);
			EngineHost.RunFrames(1);   // Start: OneSignal.Init with the app's handler
			string got = null;
			Messenger.AddListener<string, Dictionary<string, object>, bool>(AppState.EventTypes.pnsNotification,
				(message, data, isActive) => got = message + data["level"] + isActive);

			Assert.True(EngineHost.DeliverPushNotification("New level", new Dictionary<string, object> { { "level", 3 } }, true));
			// The listener joins the message, the data's level and the active flag, so "New
			// level", 3 and true give "New level3True".
			Assert.Equal("New level3True", got);
		}

		[Fact]
		public void CrossPromotionJson_ReadIntoTheModel()
		{
			EngineHost.Reset();
			var json = new JSONObject("{\"seq\":[\"b\",\"a\"],\"apps\":{\"a\":{\"appId\":\"x.a\",\"appTp\":\"Full\"},\"b\":{\"appId\":\"x.b\"}}," +
				"\"en\":{\"a\":{\"iLabel\":\"A\",\"hot\":{\"h1\":\"Hi\",\"h1Pos\":{\"x\":1,\"y\":2.5,\"z\":0}}}}}");
			var cfg = CP31CfgInfo.FromJSON(json);
			Assert.Equal(1, cfg.parsedCode);
			Assert.Equal(new[] { "b", "a" }, cfg.sequence);
			// The apps keep the JSON object's order (a, then b), not the seq order, and b has no
			// appTp so it is read as Lite.
			Assert.Equal(new[] { MageAppType.Full, MageAppType.Lite }, cfg.apps.ConvertAll(a => a.appType));

			var lang = CP31LangAppInfo.FromJSON("a", json.GetField("en"));
			Assert.Equal("A", lang.iconLabel);
			Assert.Equal(new Vector3(1f, 2.5f, 0f), lang.bannerText.h1Position);
			Assert.Equal(3, lang.parsedCode);   // no "app" texts
			// The en object has no entry for b, so nothing is read and parsedCode is 0.
			Assert.Equal(0, CP31LangAppInfo.FromJSON("b", json.GetField("en")).parsedCode);
		}
	}
}
