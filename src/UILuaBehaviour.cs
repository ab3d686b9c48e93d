/*
 * Connects a UI GameObject to Lua. Lifecycle events reach the Lua function uiFuncCall as Start,
 * OnShow, OnClose and OnDestroy, and Lua callbacks are hooked onto buttons, toggles, drag ends and
 * number tweens. Button and toggle callbacks are kept per GameObject so they can be disposed and
 * their listeners removed singly, or all together when this component is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LuaInterface;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class UILuaBehaviour : MonoBehaviour
{
    private bool isInit;
    private Dictionary<GameObject, LuaFunction> buttons = new Dictionary<GameObject, LuaFunction>();
    private Dictionary<GameObject, LuaFunction> toggles = new Dictionary<GameObject, LuaFunction>();

    private void Start()
    {
        // Start passes the GameObject itself, while the other events pass only its name.
        LuaClient.Instance.CallLuaFunc("uiFuncCall", "Start", gameObject);
        
        // Unity runs the first OnEnable before Start, so the flag stops that call from sending
        // OnShow; Start sends it here instead, giving one OnShow for the first showing.
        isInit = true;

        if (enabled)
        {
            LuaClient.Instance.CallLuaFunc("uiFuncCall", "OnShow", gameObject.name);
        }
    }

    private void OnEnable()
    {
        if (isInit)
        {
            LuaClient.Instance.CallLuaFunc("uiFuncCall", "OnShow", this.gameObject.name);
        }
    }

    private void OnDisable()
    {
        if (gameObject == null) return;

        LuaClient.Instance.CallLuaFunc("uiFuncCall", "OnClose", this.gameObject.name);
    }

    private void OnDestroy()
    {
        ClearClick();
        ClearToggle();

        if (gameObject == null) return;

        LuaClient.Instance.CallLuaFunc("uiFuncCall", "OnDestroy", this.gameObject.name);
    }

    public void AddEndDrag(GameObject go, LuaFunction func)
    {
        var dragUI = go.GetComponent<UGUIForDrag>();

        if (dragUI == null)
        {
            Debug.Log("the game object can;t drag ");
            return;
        }

        // Replaces any earlier end-drag delegate; the Lua function is not stored, so nothing here
        // disposes it.
        dragUI.EndDragDelegate = delegate (Vector2 e)
        {
            func.Call<Vector2>(e);
        };
    }

    public void AddNumberAnimation(LuaFunction func , int oldValue , int newValue , float duration)
    {
        // Tweens a float from oldValue to newValue over duration seconds, calling Lua with the
        // current value on each tween update; the function is disposed once the tween completes.
        DOTween.To(value => 
        {
            func.Call<float>(value);
        }, oldValue, newValue, duration).OnComplete(()=>
        {
            func.Dispose();
        }) ;
    } 

    public void AddButtonClick(GameObject go, LuaFunction func)
    {
        if (go == null|| func==null) return;

        // Registering the same button again disposes the previous Lua function; its old listener
        // is cleared below.
        if (buttons.ContainsKey(go))
        {
            LuaFunction oldFun = buttons[go];
            if (oldFun != null) oldFun.Dispose();
        }

        buttons[go] = func;

        // RemoveAllListeners drops every listener added from code to this button, not just ones
        // set here; the GameObject must carry a Button.
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.instance.PlayAudio("sound_click");
            func.Call<GameObject>(go);
        });
    }

    public void RemoveClick(GameObject go)
    {
        if (go == null) return;

        LuaFunction luafunc = null;
        if (buttons.TryGetValue(go, out luafunc))
        {
            luafunc.Dispose();
            buttons.Remove(go);
            go.GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }

    public void AddToggleValueChanged(GameObject go, LuaFunction luafunc)
    {
        if (go == null || luafunc == null) return;

        // Unlike buttons, a second registration for the same toggle is ignored and the first
        // callback stays.
        if (toggles.ContainsKey(go)) return;

        toggles.Add(go, luafunc);

        Toggle toggle = go.GetComponent<Toggle>();

        toggle.onValueChanged.AddListener(
            (bool selected) =>
            {
                // The callback receives the toggle's GameObject, not the new selected value.
                luafunc.Call<GameObject>(go);
            }
        );

    }

    public void RemoveToggleValueChanged(GameObject go)
    {
        if (go == null) return;

        LuaFunction luafunc = null;
        if (toggles.TryGetValue(go, out luafunc))
        {
            luafunc.Dispose();
            toggles.Remove(go);
            go.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        }
    }

    public void ClearToggle()
    {
        foreach (var item in toggles)
        {
            if (item.Value != null)
            {
                item.Value.Dispose();
            }
            if (item.Key != null)
            {
                item.Key.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            }
        }

        toggles.Clear();
    }

    public void ClearClick()
    {
        foreach (var item in buttons)
        {
            if (item.Value != null)
            {
                item.Value.Dispose();
            }
            if (item.Key != null)
            {
                item.Key.GetComponent<Button>().onClick.RemoveAllListeners();
            }
        }

        buttons.Clear();
    }
}
