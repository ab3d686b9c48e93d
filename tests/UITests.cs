/*
 * Tests how UILuaBehaviour forwards UI events to Lua functions. Each test gets a Lua state whose
 * global uiFuncCall is a recorder for lifecycle calls, plus a Panel object carrying the behaviour.
 * Button, toggle, drag and animation callbacks are recorders that append to calls. A LuaException
 * from calling a recorder directly is the sign that the behaviour has disposed that function.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITests : EngineTest
{
    /// <summary>
    /// Lifecycle calls reaching uiFuncCall, one argument array each.
    /// </summary>
    readonly List<object[]> ui = new List<object[]>();
    /// <summary>
    /// Arguments of every event callback, in arrival order.
    /// </summary>
    readonly List<object[]> calls = new List<object[]>();
    readonly UILuaBehaviour behaviour;

    public UITests()
    {
        Lua()["uiFuncCall"] = Recorder(ui);
        behaviour = new GameObject("Panel").AddComponent<UILuaBehaviour>();
    }

    [Fact]
    public void LifecycleReachesUiFuncCall()
    {
        GameObject go = behaviour.gameObject;
        // One step runs Start; the enable toggle and the destroy give the lifecycle names checked
        // below.
        Engine.Step();
        behaviour.enabled = false;
        behaviour.enabled = true;
        LuaFunction click = Recorder(calls);
        behaviour.AddButtonClick(go.AddComponent<Button>().gameObject, click);
        Object.Destroy(go);

        Assert.Equal(new object[] { "Start", go }, ui[0]);
        // Start passes the GameObject itself, while the later calls pass the name Panel.
        Assert.Equal(new[] { "OnShow", "OnClose", "OnShow", "OnClose", "OnDestroy" }, ui.GetRange(1, 5).ConvertAll(c => (string)c[0]));
        Assert.All(ui.GetRange(1, 5), c => Assert.Equal("Panel", c[1]));
        // Destroying the panel disposes the click functions it holds.
        Assert.Throws<LuaException>(() => click.Call());
    }

    [Fact]
    public void AButtonClickPlaysTheClickSoundAndCallsTheLatestFunction()
    {
        Manifest("data", "sound_click");
        Write("data/sound_click", "prefab click AudioSource");
        Manager();
        AudioManager audio = AudioManager.instance;
        Engine.Step();
        Button button = new GameObject("Ok").AddComponent<Button>();
        LuaFunction first = Recorder(calls);
        LuaFunction second = Recorder(calls);
        // A second function for the same button replaces and disposes the first. The null object
        // and the null function leave that registration as it was, so one click records one call.
        behaviour.AddButtonClick(button.gameObject, first);
        behaviour.AddButtonClick(button.gameObject, second);
        behaviour.AddButtonClick(null, first);
        behaviour.AddButtonClick(button.gameObject, null);
        button.onClick.Invoke();
        // The click also loads and plays the sound_click bundle, which needs these steps; the
        // earlier step let AudioManager's Start run.
        Engine.Step(3);

        Assert.Throws<LuaException>(() => first.Call());
        Assert.Same(button.gameObject, Assert.Single(calls)[0]);
        Assert.True(audio.transform.GetChild(0).GetComponent<AudioSource>().isPlaying);
        Assert.Equal("sound_click", audio.transform.GetChild(0).name);
        // RemoveClick disposes the function, and the Invoke after it must not throw.
        behaviour.RemoveClick(button.gameObject);
        Assert.Throws<LuaException>(() => second.Call());
        button.onClick.Invoke();
        LuaFunction third = Recorder(calls);
        behaviour.AddButtonClick(button.gameObject, third);
        // ClearClick disposes every click function still registered.
        behaviour.ClearClick();
        Assert.Throws<LuaException>(() => third.Call());
        button.onClick.Invoke();
    }

    [Fact]
    public void TheFirstToggleFunctionStandsUntilRemoved()
    {
        Toggle toggle = new GameObject("Music").AddComponent<Toggle>();
        LuaFunction first = Recorder(calls);
        LuaFunction second = Recorder(calls);
        // Unlike buttons, a second toggle function is ignored while one is set, so setting isOn
        // records one call from first.
        behaviour.AddToggleValueChanged(toggle.gameObject, first);
        behaviour.AddToggleValueChanged(toggle.gameObject, second);
        toggle.isOn = true;

        Assert.Same(toggle.gameObject, Assert.Single(calls)[0]);
        behaviour.RemoveToggleValueChanged(toggle.gameObject);
        Assert.Throws<LuaException>(() => first.Call());
        // After removal the toggle accepts a new function, which records the next change as the
        // second call.
        behaviour.AddToggleValueChanged(toggle.gameObject, second);
        toggle.isOn = false;
        Assert.Equal(2, calls.Count);
        behaviour.ClearToggle();
        Assert.Throws<LuaException>(() => second.Call());
        toggle.isOn = true;
    }

    [Fact]
    public void EndingADragCallsBackWithThePointerPosition()
    {
        GameObject plain = new GameObject("Plain");
        UGUIForDrag drag = new GameObject("Drag").AddComponent<UGUIForDrag>();
        // An object without UGUIForDrag is refused with the logged message, so only the drag
        // object's function records.
        behaviour.AddEndDrag(plain, Recorder(calls));
        behaviour.AddEndDrag(drag.gameObject, Recorder(calls));
        drag.OnEndDrag(new PointerEventData { position = new Vector2(3, 4) });

        Assert.Equal(new Vector2(3, 4), Assert.Single(calls)[0]);
        Assert.Contains("the game object can;t drag", Log.ToString());
    }

    [Fact]
    public void ANumberAnimationTweensToTheNewValueThenDisposesItsFunction()
    {
        LuaFunction fn = Recorder(calls);
        // Animates from 10 to 20 over 0.5; ten steps give five callbacks climbing by 2 to 20, and
        // the function is disposed afterwards.
        behaviour.AddNumberAnimation(fn, 10, 20, 0.5f);
        Engine.Step(10);

        // Values are rounded because the steps in between are floats; the final one must equal 20
        // exactly.
        Assert.Equal(new object[] { 12f, 14f, 16f, 18f, 20f }, calls.ConvertAll(c => (object)System.MathF.Round((float)c[0])));
        Assert.Equal(20f, calls[4][0]);
        Assert.Throws<LuaException>(() => fn.Call());
    }
}
