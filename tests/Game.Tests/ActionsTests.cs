/*
 * Drives the game's PlayMaker actions and RM/RZ components through EngineHost. Every test starts
 * with EngineHost.Reset, builds a small scene with the helpers below, and wires actions into FSM
 * states with AddAction, AddTransition or AddGlobalTransition. It then advances the host with
 * RunFrames or RunSeconds and asserts on FSM variables, object names, the hierarchy and
 * ActiveStateName. Several tests depend on the actions of one state running in the order they were
 * added, for example a point written by one action and read by a later one in the same frame.
 * Destroyed objects are checked with ==, since the overloaded operator reports them as null.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ActionsTests
    {
        /// <summary>
        /// Each call adds another PlayMakerFSM component, so calling it twice on one object gives
        /// two separate FSMs.
        /// </summary>
        static Fsm On(GameObject go) { return go.AddComponent<PlayMakerFSM>().Fsm; }
        /// <summary>
        /// Points an action at the given object explicitly; a bare new FsmOwnerDefault(), used
        /// elsewhere, leaves the action on the object that carries its FSM, as the animation and
        /// name-compare cases show.
        /// </summary>
        static FsmOwnerDefault Of(GameObject go) { return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go }; }
        static FsmEvent Ev(string name) { return new FsmEvent(name); }
        /// <summary>
        /// The name matters: RZ_GetMaterial and RZ_SetMaterial below select materials by it, and
        /// the instance names asserted later are built from it.
        /// </summary>
        static Material Mat(string name, Color c) { return new Material(Shader.Find("Standard")) { name = name, color = c }; }

        /// <summary>
        /// The parent is attached before the position is set, and position is a world value, so x
        /// and y are world coordinates whatever the parent's placement; with a at x 5, the eye made
        /// with x 5 gets local x 0.
        /// </summary>
        static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// Only sharedMaterial is set, so the renderer does not own it yet: the first read of
        /// material copies it under the name plus " (Instance)", while an action that assigns
        /// material directly keeps the given object.
        /// </summary>
        static GameObject Painted(string name, Material m, GameObject parent = null)
        {
            var go = Obj(name, parent);
            go.AddComponent<MeshRenderer>().sharedMaterial = m;
            return go;
        }

        /// <summary>
        /// The MainCamera tag is what lets actions that ask for the main camera find this one; size
        /// is the orthographic half-height and aspect the width to height ratio.
        /// </summary>
        static Camera MainCamera(float size, float aspect)
        {
            var go = Obj("cam");
            go.tag = "MainCamera";
            var cam = go.AddComponent<Camera>();
            cam.orthographicSize = size;
            cam.aspect = aspect;
            return cam;
        }

        [Fact]
        public void TransformAndMovement()
        {
            EngineHost.Reset();
            var bubble = Obj("bubble");
            // With xspd 1 the bubble is expected near x 1.1 after the first 1.1 seconds, and the
            // later met state needs it to keep closing on the mover.
            On(bubble).AddAction<Bubbles_FlyingBubble>("fly", a => { a.xspd = 1f; a.xt = 1f; a.yt = 1f; });
            var mover = Obj("mover");
            var fsm = On(mover);
            // Xpos 2 at speed 2 takes one second, so by 1.1 seconds FinishEv has moved the FSM on
            // to watch with the mover exactly at x 2.
            fsm.AddAction<MoveToPosBySpeed>("go", a => { a.Xpos = 2f; a.speed = 2f; a.FinishEv = Ev("there"); });
            fsm.AddTransition("go", "there", "watch");
            // met is sent only once the bubble is closer than targetDistance 0.5; at 1.1 seconds
            // the gap is about 0.9, so the FSM is still in watch.
            fsm.AddAction<RZ_GetDistance>("watch", a => { a.GOto = Of(bubble); a.targetDistance = 0.5f; a.GreaterLess = Distance.Less; a.Exit = Ev("met"); });
            fsm.AddTransition("watch", "met", "met");

            EngineHost.RunSeconds(1.1f);
            Assert.Equal("watch", fsm.ActiveStateName);
            Assert.Equal(2f, mover.transform.position.x);
            Assert.InRange(bubble.transform.position.x, 1.05f, 1.15f);
            // Half a second more brings the bubble to about x 1.6 at the same pace, 0.4 from the
            // mover and under the 0.5 limit.
            EngineHost.RunSeconds(0.5f);
            Assert.Equal("met", fsm.ActiveStateName);
        }

        [Fact]
        public void HierarchyLookupsAndChildren()
        {
            EngineHost.Reset();
            var root = Obj("root");
            var a = Obj("a", root, 5);
            var b = Obj("b", root, 1);
            Obj("c", root, 9);
            // b1 is child 0 of b and b0 child 1; giving b0 the parent b a second time returns
            // early in SetParent, so the order is unchanged.
            var b1 = Obj("b1", b); Obj("b0", b).transform.parent = b.transform;
            var eye = Obj("eye", a, 5, 0).AddComponent<Looker>();
            var fsm = On(root);
            // Index 1 of root is b and index 0 of b is b1, so the path {1, 0} yields b1.
            var byPath = fsm.AddAction<GetChildNumNum>("s", x => x.childIndexes = new FsmInt[] { 1, 0 }).store;
            // root's children are a, b and c in creation order, so the last is c at index 2.
            var last = fsm.AddAction<GetLastChild>("s");
            // b1 has no children, so store is expected to end null even though it starts out
            // holding b1 itself.
            var noChild = fsm.AddAction<GetLastChild>("s", x => { x.gameObject = Of(b1); x.store = b1; }).store;
            // Two levels up from b1 is b then root; level 4 in the next action would go past the
            // top and is expected to give null.
            var up = fsm.AddAction<GetParentNumNum>("s", x => { x.gameObject = Of(b1); x.parentLevel = 2; }).storeResult;
            var aboveRoot = fsm.AddAction<GetParentNumNum>("s", x => { x.gameObject = Of(b1); x.parentLevel = 4; }).storeResult;
            // Of root's children at x 5, 1 and 9, b at x 1 is the one expected, the nearest to
            // root at the origin.
            var near = fsm.AddAction<CaltavelGetNearestChild>("s", x => x.ParentGO = root).StoreGO;
            var any = fsm.AddAction<RZ_GetRandomChild>("s", x => { x.gameObject = Of(b); x.noRepeat = true; }).storeResult;
            // Setting Vedro to a is expected to make the Looker on a's child eye look at root.
            fsm.AddAction<LoockerControl>("s", x => x.Vedro = a);
            fsm.AddAction<DestroyAllChildrenGO>("s", x => x.gameObject = Of(b));
            var picker = On(Obj("picker"));
            var again = picker.AddAction<RZ_GetRandomChild>("pick", x => { x.gameObject = Of(root); x.noRepeat = true; }).storeResult;
            // RZ_FOR loops back into pick through again and leaves by done after To 5; the whole
            // loop runs within the single frame below, and noRepeat over root's three children
            // must not keep it from finishing.
            picker.AddAction<RZ_FOR>("pick", x => { x.To = 5; x.loop = Ev("again"); x.exit = Ev("done"); });
            picker.AddTransition("pick", "again", "pick");
            picker.AddTransition("pick", "done", "done");

            EngineHost.RunFrames(1);
            Assert.Equal("b1", byPath.Value.name);
            Assert.Equal("c", last.store.Value.name);
            Assert.Equal(2, last.lastChildIndex.Value);
            Assert.Null(noChild.Value);
            Assert.Same(root, up.Value);
            Assert.Null(aboveRoot.Value);
            Assert.Equal("done", picker.ActiveStateName);
            Assert.Same(root.transform, again.Value.transform.parent);
            Assert.Same(b, near.Value);
            Assert.StartsWith("b", any.Value.name);
            Assert.Same(root.transform, eye.lookObject);
            // b's emptied children and the eye's turn are checked only after this second frame.
            EngineHost.RunFrames(1);
            Assert.Equal(0, b.transform.childCount);
            // eye sits at x 5 and root at the origin, so facing root means pointing along negative
            // x, a z angle of 180 degrees; the 2 is the decimal precision.
            Assert.Equal(180f, eye.transform.eulerAngles.z, 2);
        }

        [Fact]
        public void MaterialsColoursAndAlpha()
        {
            EngineHost.Reset();
            Material red = Mat("Red", Color.red), blue = Mat("Blue", Color.blue);
            var go = Painted("thing", red);
            var other = Painted("other", red);
            var group = Obj("group");
            var p1 = Painted("p1", red, group);
            var blik = Painted("p2", Mat("BLIK1_CTRL", Color.white), group);
            var both = new FsmMaterial[] { red, blue };
            var fsm = On(go);
            var color = fsm.AddAction<RZ_GetColor>("s").color;
            var alpha = fsm.AddAction<RZ_GetAlpha>("s").alpha;
            var name = fsm.AddAction<RZ_GetGOMaterialName>("s").Name;
            // Of red and blue, the name Blue selects blue.
            var picked = fsm.AddAction<RZ_GetMaterial>("s", x => { x.materials = both; x.Name = "Blue"; }).material;
            fsm.AddAction<RZ_SetMaterial>("s", x => { x.GameObject = other; x.materials = both; x.Name = "Blue"; });
            // RZ_SetMaterials first gives the group blue; RZ_SetRandMaterial, added later to the
            // same state, then puts red back on p1.
            fsm.AddAction<RZ_SetMaterials>("s", x => { x.GameObject = Of(group); x.material = blue; });
            var random = fsm.AddAction<RZ_GetRandomMaterial>("s", x => { x.materials = new FsmMaterial[] { blue }; x.noRepeat = true; }).resultMaterial;
            var setRandom = fsm.AddAction<RZ_SetRandMaterial>("s", x => { x.gameObject = Of(p1); x.materials = new FsmMaterial[] { red }; x.noRepeat = true; });
            // An alpha of -1 is expected to be clamped to 0 in the variable itself.
            var clamped = fsm.AddAction<Caltavel_SetAlphaVar>("s", x => { x.objs = new FsmGameObject[] { go }; x.alpha = -1f; }).alpha;
            // These values land on the owner's material as _Angle 30 and _PosScale (0, 0, 1, 2).
            fsm.AddAction<Velverel_CutAlpha>("s", x => { x.alpha = 30f; x.Wscale = 2f; });
            fsm.AddTransition("s", "FINISHED", "fade");
            // Fades from white to black over one second, so after 1.1 seconds the red channel is 0
            // and finishEvent has moved on to show.
            fsm.AddAction<SetColor>("fade", x => { x.FromColor = Color.white; x.ToColor = Color.black; x.time = 1f; x.finishEvent = Ev("faded"); });
            fsm.AddTransition("fade", "faded", "show");
            // A bare owner fades the FSM's own object in over half a second; 0.6 seconds later the
            // alpha is back at 1 and the shader is expected to have become BlendMode/Alpha.
            fsm.AddAction<RZ_AppearDisappearGO>("show", x => { x.objs = new[] { new FsmOwnerDefault() }; x.appare = true; x.timeToFinish = 0.5f; x.finishEvent = Ev("shown"); });
            fsm.AddTransition("show", "shown", "end");
            var pair = On(Obj("pair"));
            // Two objects hide together in 0.12 seconds; hid also has a hidden transition, and
            // staying in hid shows the finish event is sent only once for both objects.
            pair.AddAction<RZ_AppearDisappearGO>("hide", x => { x.objs = new[] { Of(Painted("l", Mat("l", Color.white))), Of(Painted("r", Mat("r", Color.white))) }; x.dissappare = true; x.timeToFinish = 0.12f; x.finishEvent = Ev("hidden"); });
            pair.AddTransition("hide", "hidden", "hid");
            pair.AddTransition("hid", "hidden", "twice");

            EngineHost.RunFrames(1);
            // Later asserts read m again after more time has passed, so the fade and show actions
            // must change this same instance.
            Material m = go.GetComponent<Renderer>().material;
            Assert.Equal(Color.red, color.Value);
            Assert.Equal(1f, alpha.Value);
            Assert.Equal("Red", name.Value);
            Assert.Same(blue, picked.Value);
            Assert.Same(blue, random.Value);
            // Same holds only if the action assigned material directly: assigning sharedMaterial
            // would leave the renderer unowned, and this read would return a fresh copy.
            Assert.Same(blue, other.GetComponent<Renderer>().material);
            Assert.Same(red, p1.GetComponent<Renderer>().material);
            setRandom.OnEnter(); // every name used: a second entry still ends
            Assert.Same(red, p1.GetComponent<Renderer>().material);
            // p2 keeps its BLIK1_CTRL material rather than taking blue, but it has been read
            // through material and so is now its own copy.
            Assert.Equal("BLIK1_CTRL (Instance)", blik.GetComponent<Renderer>().material.name);
            Assert.Equal(0f, clamped.Value);
            Assert.Equal(30f, m.GetFloat("_Angle"));
            Assert.Equal(new Vector4(0, 0, 1, 2), m.GetVector("_PosScale"));
            Assert.Equal("fade", fsm.ActiveStateName);
            Assert.Equal("Standard", m.shader.name); // it has a colour: no outline shader
            EngineHost.RunSeconds(1.1f);
            Assert.Equal("show", fsm.ActiveStateName);
            Assert.Equal("hid", pair.ActiveStateName);
            Assert.Equal(0f, m.color.r);
            EngineHost.RunSeconds(0.6f);
            Assert.Equal("end", fsm.ActiveStateName);
            Assert.Equal(1f, m.color.a, 3);
            Assert.Equal("BlendMode/Alpha", m.shader.name);
        }

        [Fact]
        public void AnimationAndAudio()
        {
            EngineHost.Reset();
            MainCamera(5, 1);
            // The clip is registered under Sounds/hi while the actions name only hi, so they are
            // expected to look under Sounds/.
            EngineHost.RegisterResource("Sounds/hi", EngineHost.MakeAudioClip("hi", 0.5f));
            var go = Obj("hero");
            var anim = go.AddComponent<Animation>();
            anim.AddClip(EngineHost.MakeAnimationClip("walk", 2f), "walk");
            anim.Play("walk");
            var fsm = On(go);
            // Both playing checks run before ResetPlayingAnimation in the same state, so they see
            // walk still playing; the anim assert after the frame sees it stopped.
            var playing = fsm.AddAction<AnimationIsPlaing>("s").isPlaying;
            var playing2 = fsm.AddAction<RM_IsAnimationPlaying>("s").isPlaying;
            var clipName = fsm.AddAction<GetAnimClipName>("s", x => x.animName = "walk").Store;
            fsm.AddAction<ResetPlayingAnimation>("s", x => x.gameObject = new[] { new FsmOwnerDefault() });
            fsm.AddTransition("s", "FINISHED", "sing");
            fsm.AddAction<PlayAudioClip>("sing", x => { x.clipName = "hi"; x.finishEvent = Ev("sung"); });
            fsm.AddTransition("sing", "sung", "sing2");
            fsm.AddAction<PlayClipByName>("sing2", x => { x.clipName = "hi"; x.finishEvent = Ev("sung"); });
            fsm.AddTransition("sing2", "sung", "end");

            EngineHost.RunFrames(1);
            Assert.True(playing.Value);
            Assert.True(playing2.Value);
            Assert.Equal("walk", clipName.Value);
            Assert.False(anim.isPlaying);
            Assert.Equal("sing", fsm.ActiveStateName);
            // PlayAudioClip is expected to create an object named Audio:hi to play the clip.
            Assert.NotNull(GameObject.Find("Audio:hi"));
            // The clip lasts 0.5 seconds, so 0.55 seconds is enough for sung; sing2 plays it again
            // and needs another 0.55.
            EngineHost.RunSeconds(0.55f);
            Assert.Equal("sing2", fsm.ActiveStateName);
            EngineHost.RunSeconds(0.55f);
            Assert.Equal("end", fsm.ActiveStateName);
        }

        [Fact]
        public void CameraAndAspect()
        {
            EngineHost.Reset();
            var cam = MainCamera(5, 16f / 9f);
            var blocker = cam.gameObject.AddComponent<BoxCollider>();
            // Disabled here so the assert can show RZ_LOCK_SCREEN with Lock enabling the collider
            // on the camera's object.
            blocker.enabled = false;
            var fsm = On(cam.gameObject);
            var main = fsm.AddAction<GetMainCameraParam>("s");
            var size = fsm.AddAction<RM_GetSetMainCameraParam>("s").OrthographicSize;
            fsm.AddAction<RZ_LOCK_SCREEN>("s", x => x.Status = RZ_LOCK_SCREEN.StatusEnum.Lock);
            // With aspect 16/9 the check sends the _16on9 event, wide, which leads to a state that
            // sets the size to 3.
            var aspectName = fsm.AddAction<RM_CheckAspect>("s", x => { x._16on9 = Ev("wide"); x._4on3 = Ev("narrow"); }).saveAspectName;
            fsm.AddTransition("s", "wide", "wide");
            fsm.AddAction<RM_GetSetMainCameraParam>("wide", x => { x.Get = false; x.OrthographicSize = 3f; });

            EngineHost.RunFrames(1);
            // XSize is the orthographic half-width, size 5 times aspect 16/9, about 8.889,
            // compared to 4 decimals.
            Assert.Equal(5f * 16f / 9f, main.XSize.Value, 4);
            Assert.Equal(5f, size.Value);
            Assert.True(blocker.enabled);
            Assert.Equal("16on9", aspectName.Value);
            Assert.Equal(3f, cam.orthographicSize);
        }

        [Fact]
        public void PrefabCreationAndDestruction()
        {
            EngineHost.Reset();
            // The form prefab's FSM has only the state shown, which is what its copy is in a frame
            // later.
            EngineHost.CreatePrefab("Prefabs/BUY_FORM").AddComponent<PlayMakerFSM>().Fsm.AddState("shown");
            GameObject bannerPrefab = EngineHost.CreatePrefab("Prefabs/CPAppBanner");
            var seed = Obj("seed");
            seed.SetActive(false);
            var template = new FsmTemplate();
            template.fsm.AddTransition("a", "go", "b");
            var other = Obj("other");
            var otherFsm = other.AddComponent<PlayMakerFSM>();
            var holder = Obj("holder");
            var fsm = On(holder);
            var left = new FsmInt { Value = 2 };
            var at = new FsmVector3();
            // Counter 2, with FINISHED looping back to spawn, copies the inactive seed until the
            // counter reaches 0 and last is sent, all within the first frame.
            fsm.AddAction<InstantiateGameObjForSecondGameAction>("spawn", x => { x.GOForInstantiate = seed; x.Counter = left; x.StartPosition = at; x.LastInstantiate = Ev("last"); });
            fsm.AddTransition("spawn", "FINISHED", "spawn");
            fsm.AddTransition("spawn", "last", "last");
            var banner = fsm.AddAction<CreateBannerFromPrefab>("last").banner;
            var none = fsm.AddAction<CreateObjectFromPrefab>("last", x => { x.prefabName = "nothing"; }).storeGameObject;
            fsm.AddAction<RZ_FastDestroyObject>("last", x => x.gameObject = seed);
            fsm.AddAction<SetGOTemplate>("last", x => { x.GameObject = Of(other); x.template = template; });
            var form = fsm.AddAction<RM_LoadBuyFormFromPrefab>("last", x => x.newPos = new Vector3(1, 2, 0)).storeBuyForm;
            fsm.AddTransition("last", "FINISHED", "bought");

            EngineHost.RunFrames(1);
            Assert.Equal("bought", fsm.ActiveStateName);
            Assert.Equal(0, left.Value);
            Assert.Equal(3, holder.transform.childCount);
            Assert.Equal(20f, holder.transform.GetChild(1).position.z);
            // CreateBannerFromPrefab is expected to store the prefab object itself, not a copy.
            Assert.Same(bannerPrefab, banner.Value);
            Assert.Null(none.Value);
            Assert.Same(holder.transform, form.Value.transform.parent);
            // The copy carries the prefab's name without a suffix and sits at newPos in holder's
            // local space.
            Assert.Equal("BUY_FORM", form.Value.name);
            Assert.Equal(new Vector3(1, 2, 0), form.Value.transform.localPosition);
            // The form's FSM and other's new template are checked a frame later, once they have
            // started.
            EngineHost.RunFrames(1);
            Assert.Equal("shown", form.Value.GetComponent<PlayMakerFSM>().Fsm.ActiveStateName);
            Assert.Same(template, otherFsm.FsmTemplate);
            Assert.Equal("a", otherFsm.Fsm.ActiveStateName);
            // seed is destroyed but the variable still holds it; == reports it as null, which
            // Assert.Null would not.
            Assert.True(seed == null);
        }

        [Fact]
        public void InputAndMouse()
        {
            EngineHost.Reset();
            var held = On(Obj("pad")).AddAction<GetMouseButtonWithOnEnter>("s").storeResult;
            // The stored value follows the button: false before any press, true in the frame after
            // Press, false again two frames after Release.
            EngineHost.RunFrames(2);
            Assert.False(held.Value);
            EngineHost.Press(10, 10);
            EngineHost.RunFrames(1);
            Assert.True(held.Value);
            EngineHost.Release(10, 10);
            EngineHost.RunFrames(2);
            Assert.False(held.Value);
        }

        [Fact]
        public void VariablesStringsLoopsAndComparisons()
        {
            EngineHost.Reset();
            var go = Obj("box");
            go.transform.localScale = new Vector3(2, 2, 2);
            // The box size (1, 2, 3) times the object's scale of 2 gives (2, 4, 6), the value
            // RM_GetBoxColliderSize stores.
            go.AddComponent<BoxCollider>().size = new Vector3(1, 2, 3);
            var twin = Obj("box");
            FsmInt count = 5;
            FsmString text = "x";
            FsmGameObject held = go;
            var fsm = On(go);
            // Each listed variable is put to its empty value: int 0, string empty, game object
            // null.
            fsm.AddAction<ResetGlobalVariables>("s", x => { x.intVariable = new[] { count }; x.stringVariable = new[] { text }; x.gameobjectVariable = new[] { held }; });
            var after = fsm.AddAction<RM_GetSubstringBeforeAfterSeporator>("s", x => { x.inputStr = "key::value"; x.seporator = "::"; }).outputStr;
            var before = fsm.AddAction<RM_GetSubstringBeforeAfterSeporator>("s", x => { x.inputStr = "key::value"; x.seporator = "::"; x.before = true; }).outputStr;
            // An owner of null must not stop the state: the next action still runs and stores a
            // size.
            fsm.AddAction<RM_GetBoxColliderSize>("s", x => x.obj = Of(null));
            var box = fsm.AddAction<RM_GetBoxColliderSize>("s").storeSize;
            fsm.AddAction<OpenWebPage>("s", x => x.URL = "https://game.local/help");
            var fewApps = fsm.AddAction<CheckVariableForKross>("s").Bool;
            // go and twin are both named box, so comparing the FSM's own object with twin gives
            // true and sends same.
            var same = fsm.AddAction<RM_GameObjectCompareName>("s", x => { x.object1 = new FsmOwnerDefault(); x.object2 = Of(twin); x.ifTrue = Ev("same"); }).storeResult;
            fsm.AddTransition("s", "same", "same");

            EngineHost.RunFrames(1);
            Assert.Equal(0, count.Value);
            Assert.Equal("", text.Value);
            Assert.Null(held.Value);
            Assert.Equal("value", after.Value);
            Assert.Equal("key", before.Value);
            Assert.Equal(new Vector3(2, 4, 6), box.Value);
            Assert.Equal(new[] { "https://game.local/help" }, EngineHost.OpenedUrls);
            Assert.True(same.Value);
            Assert.False(fewApps.Value); // the shipped cross-promotion settings list several apps
            Assert.Equal("same", fsm.ActiveStateName);
        }

        [Fact]
        public void Shadows()
        {
            EngineHost.Reset();
            var shadows = Obj("shadows");
            Obj("pear", shadows, 5);
            var near = Obj("pear", shadows, 0.5f);
            // Under shadows there are two pears, at x 5 and 0.5, and an apple at 0.1.
            Obj("apple", shadows, 0.1f);
            var figure = Painted("figure", Mat("skin", Color.white));
            var skin = figure.GetComponent<Renderer>().material;
            Painted("arm", Mat("skin", Color.white), figure);
            var seed = Obj("seed");
            var owner = Obj("owner", null, 0.2f);
            var fsm = On(owner);
            fsm.AddAction<InitShadowForPryatki>("s");
            // The first shadow copy is expected under owner with the name 1thShadow.
            fsm.AddAction<InstantShadow>("s", x => { x.GOForInstantiate = seed; x.NeededNum = 3; x.Counter = 2; x.scale = Vector3.one; x.Distance = 1f; });
            // figure is renamed SHADOW and its old material destroyed, and the renderer of its
            // first child gets a black material on the Unlit/AlphaSelfIllumWithFade shader.
            fsm.AddAction<RZ_CreateShadowObject>("s", x => { x.obj = Of(figure); x.color = Color.black; });
            // Searching for a pear within 1 of the new pear at the origin: the one at 0.5
            // qualifies, the apple is closer but has the other name, and the pear at 5 is too far.
            var found = fsm.AddAction<PickShadowEventScript>("s", x => { x.ParentShadow = shadows; x.ParentGO = Obj("pear"); x.Distance = 1f; x.CorrectShadowFounded = Ev("found"); x.Not = Ev("not"); }).store;
            fsm.AddTransition("s", "found", "found");
            // not would jump to lost from any state, so ending in found shows it was not sent
            // afterwards.
            fsm.AddGlobalTransition("not", "lost");

            EngineHost.RunFrames(1);
            Assert.Equal("1thShadow", owner.transform.GetChild(0).name);
            Assert.Equal("SHADOW", figure.name);
            Assert.True(skin == null); // the replaced material is released
            var shade = figure.transform.GetChild(0).GetComponent<Renderer>().material;
            Assert.Equal("Unlit/AlphaSelfIllumWithFade", shade.shader.name);
            Assert.Equal(Color.black, shade.color);
            Assert.Same(near, found.Value);
            Assert.Equal("found", fsm.ActiveStateName);
        }

        [Fact]
        public void LevelSpecificActions()
        {
            EngineHost.Reset();
            var cam = MainCamera(1, 1);
            var right = Obj("right");
            var wrong = Obj("wrong");
            var numbers = Obj("numbers");
            Obj("3_NUM", numbers);
            var four = Obj("4_NUM", numbers);
            Obj("spot", right, 0.5f);
            var slab = Painted("slab", Mat("cut", Color.white));
            // Setting vertices recalculates bounds: centre at the origin, size (2, 2, 0), so the
            // mesh spans -1 to 1 in x and y.
            var mesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, 1, 0) } };
            slab.AddComponent<MeshFilter>().sharedMesh = mesh;
            slab.GetComponent<Renderer>().material.SetFloat("_Angle", 180f);
            var particle = Obj("sparks").AddComponent<ParticleSystemRenderer>();
            var go = Obj("3apple");
            FsmVector2 p1 = new Vector2(), p2 = new Vector2();
            var fsm = On(go);
            // go is named 3apple and CorrectNum is 3, so it is renamed R3apple and moved under
            // right; seven, named 7, is renamed N7.
            fsm.AddAction<AddBoolToRightObj>("s", x => { x.CorrectNum = 3; x.CorrectGObjParent = right; x.InCorrectGObjParent = wrong; });
            var seven = Obj("7");
            fsm.AddAction<AddBoolToRightObj>("s", x => { x.gameObject = Of(seven); x.CorrectNum = 3; x.CorrectGObjParent = right; x.InCorrectGObjParent = wrong; });
            fsm.AddAction<AddSpot>("s");
            var change = fsm.AddAction<ChangerToCorrectNum>("s", x => { x.gameObject = Of(numbers); x.CorrectNumber = 4; });
            // spot lies 0.5 from go, inside distance 1, and the check is expected to report false.
            var free = fsm.AddAction<CheckPosForPikabooGO>("s", x => { x.Parent1 = right; x.Parent2 = wrong; x.distance = 1f; }).storeValue;
            var peek = fsm.AddAction<Pryatki_SetAnim>("s", x => { x.anims = new FsmString[] { "a", "b", "c", "d" }; x.boolRight = true; }).storeAnimName;
            fsm.AddAction<RZ_motherDayParticle>("s", x => { x.GO = slab; x.particle = particle.gameObject; });
            // With _Angle 180 on a mesh spanning -1 to 1 the cut runs horizontally through the
            // centre: p1 is (-1, 0, 0) in mesh units and (0, 0.5) once normalised to the bounds,
            // and both FsmVector2 points are shared with the last verify action.
            var ends = fsm.AddAction<Caltavel_MeshSliser_GetShaderProp>("s", x => { x.owner = Of(slab); x.point1 = p1; x.point2 = p2; });
            var steep = Painted("steep", Mat("cut", Color.white));
            steep.AddComponent<MeshFilter>().sharedMesh = mesh;
            steep.GetComponent<Renderer>().material.SetFloat("_Angle", -60f);
            var falling = fsm.AddAction<Caltavel_MeshSliser_GetShaderProp>("s", x => x.owner = Of(steep));
            // From (0.375, 0.75) to (0.625, 0.25) the swipe falls 2 per 1 across; extended, it
            // meets y = 1 at x 0.25 and y = 0 at x 0.75.
            var steepSwipe = fsm.AddAction<Caltavel_MeshSliser_VerifyInOutPoints>("s", x => { x.owner = Of(slab); x.inX = 0.375f; x.inY = 0.75f; x.outX = 0.625f; x.outY = 0.25f; });
            var shallow = fsm.AddAction<Caltavel_MeshSliser_VerifyInOutPoints>("s", x => { x.owner = Of(slab); x.inX = 0.125f; x.inY = 0.375f; x.outX = 0.375f; x.outY = 0.25f; });
            // Reads p1 and p2 written by the earlier GetShaderProp in this state; a swipe from inY
            // 0.5 at inX's default to (1, 0.5) lies on that horizontal cut within 0.1, so the
            // result is cut.
            fsm.AddAction<Caltavel_MeshSliser_VerifyInOutPoints>("s", x => { x.owner = Of(slab); x.point1 = p1; x.point2 = p2; x.inY = 0.5f; x.outX = 1f; x.outY = 0.5f; x.maxNormalizzedDistance = 0.1f; x.goodResult = Ev("cut"); x.badResult = Ev("miss"); });
            fsm.AddTransition("s", "cut", "cake");
            fsm.AddAction<MotherDay_LEVEL_CONTROL>("cake", x => { x.TortMaterial = MotherDay_LEVEL_CONTROL.CakeMaterial.POMADKA; x.IngrAlgoritm = 2; });
            fsm.AddTransition("cake", "FINISHED", "baked");

            EngineHost.RunFrames(1);
            Assert.Equal("R3apple", go.name);
            Assert.Same(right.transform, go.transform.parent);
            Assert.Equal("N7", seven.name);
            Assert.Same(four, change.storeResult.Value);
            Assert.InRange(change.TimeForWait.Value, 1.28f, 1.92f);
            Assert.False(free.Value);
            Assert.Equal("c", peek.Value);
            Assert.Same(mesh, particle.mesh);
            Assert.Equal(new Vector2(0, 0.5f), p1.Value);
            Assert.Equal(new Vector3(-1, 0, 0), ends.p1.Value);
            Assert.Equal(-0.577f, falling.p1.Value.x, 3);
            Assert.Equal(1f, falling.p1.Value.y, 3);
            Assert.Equal(-1f, falling.p2.Value.y, 3);
            // falling swipes, extended to the edges they cross: top and bottom, left and bottom
            Assert.Equal((new Vector2(0.25f, 1), new Vector2(0.75f, 0)), (steepSwipe.storeIn.Value, steepSwipe.storeOut.Value));
            // The shallow swipe drops 0.125 per 0.25 across, a slope of -0.5: back at x = 0 it
            // rises to 0.375 + 0.0625 = 0.4375, and down to y = 0 it needs 0.5 more beyond 0.375,
            // reaching x 0.875.
            Assert.Equal((new Vector2(0, 0.4375f), new Vector2(0.875f, 0)), (shallow.storeIn.Value, shallow.storeOut.Value));
            Assert.Equal("baked", fsm.ActiveStateName);
            // MotherDay_LEVEL_CONTROL writes its choices into global string and int variables,
            // read back here by name.
            Assert.Equal("POMADKA", FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value);
            Assert.Equal("VANILLA", FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_ZavitkiColor").Value);
            Assert.Equal(2, FsmVariables.GlobalVariables.GetFsmInt("Velverel_motherDay_IngrAlgoritm").Value);
        }

        [Fact]
        public void RmAndRzComponents()
        {
            EngineHost.Reset();
            var back = On(Obj("back"));
            back.AddTransition("play", "FunnyFoods/Pause", "p1");
            back.AddTransition("p1", "FunnyFoods/Pause", "p2");
            var paused = On(Obj("back1"));
            paused.AddTransition("play", "FunnyFoods/Pause", "paused");
            var keys = new GameObject("keys");
            keys.AddComponent<RM_AndroidBackButtonEvent>();
            // back ending in p2 means FunnyFoods/Pause arrived twice from the one Escape press,
            // one step per event, which matches the two back-button components on keys.
            keys.AddComponent<RM_MelrovikAndroidBackButtonEvent>();
            var listener = On(Obj("listener"));
            listener.AddTransition("wait", "moved", "moved");
            var mover = Obj("mover").AddComponent<RM_MoveToBySpeed>();
            mover.destinationPosition = new Vector3(1, 0, 0);
            mover.speed = 2f;
            // finishEvent is a plain string, and the listener on another object still reaches
            // moved, so the event is not limited to the mover's own object.
            mover.finishEvent = "moved";
            var sound = Obj("sound").AddComponent<AudioSource>();
            // Over timeForMute 0.5 the volume is expected near half at 0.25 seconds, and the
            // source is destroyed by 0.6 seconds.
            sound.gameObject.AddComponent<RM_MuteAndDestroy>().timeForMute = 0.5f;
            var music = Obj("music").AddComponent<AudioSource>();
            music.clip = EngineHost.MakeAudioClip("tune", 9f);
            music.gameObject.AddComponent<RM_StartBackgroundSound>();
            FsmVariables.GlobalVariables.GetFsmString("FunnyFoods/AppLangForTextOnly").Value = "RU";
            var texts = Obj("texts");
            GameObject en = Obj("en", texts), ru = Obj("ru", texts);
            // AppLangForTextOnly is RU, so ru stays active and en is switched off, after which the
            // component removes itself.
            texts.AddComponent<RM_SwitchLangOnObject>().isTakeFromAppLangVariable = true;
            var icons = Obj("icons").AddComponent<RZ_AccelerometerIconsMover>();

            // A tilt of -0.4 in x is expected to turn the icons to about -5 degrees; DeltaAngle
            // folds an angle such as 355 to -5.
            EngineHost.Tilt(-0.4f, 0, 0);
            EngineHost.Key(KeyCode.Escape);
            EngineHost.RunSeconds(0.25f);
            Assert.Equal("p2", back.ActiveStateName);
            Assert.Equal("paused", paused.ActiveStateName);
            Assert.True(music.isPlaying);
            Assert.InRange(sound.volume, 0.45f, 0.55f);
            Assert.True(ru.activeSelf);
            Assert.False(en.activeSelf);
            Assert.Null(texts.GetComponent<RM_SwitchLangOnObject>());
            Assert.Equal(-5f, Mathf.DeltaAngle(0, icons.transform.eulerAngles.z), 1);
            EngineHost.RunSeconds(0.35f);
            // Distance 1 at speed 2 takes half a second, so at 0.6 seconds the mover is there and
            // its component is gone.
            Assert.Equal(new Vector3(1, 0, 0), mover.transform.position);
            Assert.True(mover == null);
            Assert.Equal("moved", listener.ActiveStateName);
            Assert.True(sound == null);
        }

        // named after the figure's parent, or the figure itself at the scene root
        [Theory]
        [InlineData(true, "level_DARK")]
        [InlineData(false, "figure_DARK")]
        public void RenderTextureBakesADarkCopyWithTheTemplatesFsm(bool inLevel, string darkName)
        {
            EngineHost.Reset();
            var template = new FsmTemplate();
            template.fsm.AddState("dark");
            var owner = Obj("withTemplate").AddComponent<PlayMakerFSM>();
            owner.SetFsmTemplate(template);
            var figure = Painted("figure", Mat("skin", Color.white), inLevel ? Obj("level") : null);
            // Vertices from (-2, -1) to (2, 1) give bounds of size (4, 2, 0), which the dark
            // copy's mesh is expected to match.
            figure.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-2, -1, 0), new Vector3(2, 1, 0) } };
            var bake = figure.AddComponent<RM_RenderTexture>();
            bake.GOWithFSMTemplate = owner.gameObject;

            EngineHost.RunFrames(1);
            var dark = figure.transform.Find(darkName).gameObject;
            Assert.False(dark.activeSelf);
            Assert.Same(template, dark.GetComponent<PlayMakerFSM>().FsmTemplate);
            Assert.Equal(new Vector3(4, 2, 0), dark.GetComponent<MeshFilter>().sharedMesh.bounds.size);
            // After 51 more frames the baking component has removed itself, and no Camera is left,
            // this test having created none of its own.
            EngineHost.RunFrames(51);
            Assert.Null(figure.GetComponent<RM_RenderTexture>());
            Assert.Null(Object.FindObjectOfType<Camera>());
        }
    }
}
