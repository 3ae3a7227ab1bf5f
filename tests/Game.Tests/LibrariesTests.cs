using System;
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
			Assert.Equal("New level3True", got);
		}

		[Fact]
		public void CrossPromotionJson_ReadIntoTheModelAndPrinted()
		{
			EngineHost.Reset();
			var json = new JSONObject("{\"seq\":[\"b\",\"a\"],\"apps\":{\"a\":{\"appId\":\"x.a\",\"appTp\":\"Full\"},\"b\":{\"appId\":\"x.b\"}}," +
				"\"en\":{\"a\":{\"iLabel\":\"A\",\"hot\":{\"h1\":\"Hi\",\"h1Pos\":{\"x\":1,\"y\":2.5,\"z\":0}}}}}");
			var cfg = CP31CfgInfo.FromJSON(json);
			Assert.Equal(1, cfg.parsedCode);
			Assert.Equal(new[] { "b", "a" }, cfg.sequence);
			Assert.Equal(new[] { MageAppType.Full, MageAppType.Lite }, cfg.apps.ConvertAll(a => a.appType));

			var lang = CP31LangAppInfo.FromJSON("a", json.GetField("en"));
			Assert.Equal("A", lang.iconLabel);
			Assert.Equal(new Vector3(1f, 2.5f, 0f), lang.bannerText.h1Position);
			Assert.Equal(3, lang.parsedCode);   // no "app" texts
			Assert.Equal(0, CP31LangAppInfo.FromJSON("b", json.GetField("en")).parsedCode);

			var again = CP31CfgInfo.FromJSON(new JSONObject(cfg.ToJSON().ToString()));
			Assert.Equal(new[] { "x.a", "x.b" }, again.apps.ConvertAll(a => a.appId));
			Assert.Equal(new[] { "b", "a" }, again.sequence);
		}

		[Fact]
		public void SwitchAppButton_TapOnOrBesideTheButton()
		{
			EngineHost.Reset();
			var cam = new GameObject("Camera").AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 384f;
			cam.transform.position = new Vector3(0f, 0f, -10f);
			var button = new GameObject("SwitchAppButton");
			button.AddComponent<BoxCollider>().size = new Vector3(300f, 200f, 1f);
			button.AddComponent<FVTSwitchAppButton>();
			var actions = new List<FVTAction>();
			Messenger.AddListener<FVTAction>(AppState.EventTypes.fvtAction, actions.Add);
			EngineHost.RunFrames(3);

			EngineHost.Click(512f, 384f);
			EngineHost.RunFrames(3);
			Assert.Equal(new[] { FVTAction.OpenApp }, actions);

			EngineHost.Click(40f, 40f);
			EngineHost.RunFrames(3);
			Assert.Equal(new[] { FVTAction.OpenApp, FVTAction.CloseUIView }, actions);
		}

		[Fact]
		public void Messenger_SignatureMismatchIsAClearError()
		{
			EngineHost.Reset();
			Messenger.AddListener<bool>(AppState.EventTypes.cpShowUIView, b => { });
			var e = Assert.Throws<InvalidOperationException>(() => Messenger.AddListener(AppState.EventTypes.cpShowUIView, () => { }));
			Assert.Contains(AppState.EventTypes.cpShowUIView, e.Message);
			Assert.Throws<InvalidOperationException>(() => Messenger.Broadcast(AppState.EventTypes.cpShowUIView, 1));
		}
	}
}
