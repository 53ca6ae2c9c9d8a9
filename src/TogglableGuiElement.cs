/*
 * Adds an on/off state to a fadable GUI element: Enable fades in and returns a coroutine that runs
 * until Disable is called, Disable fades out and returns that fade, and Toggle picks one by the
 * current state.
 */
using UnityEngine;
using System.Collections;

public abstract class TogglableGuiElement : FadableGuiElement
{
    private bool activated = false;

    public Coroutine Toggle()
    {
        return activated ? Disable() : Enable();
    }

    protected virtual void OnDisable()
    {
        //intended to be overridden
    }

    protected virtual void OnEnable()
    {
        //intended to be overridden
    }

    public Coroutine Enable()
    {
        // The flag is set before the wait starts, so the returned coroutine keeps running instead
        // of ending at once.
        activated = true;
        FadeIn();
        OnEnable();
        return WaitForDisable();
    }

    public Coroutine Disable()
    {
        activated = false;
        OnDisable();
        return FadeOut();
    }

    public Coroutine WaitForDisable()
    {
        return StartCoroutine(_WaitForDisable());
    }

    private IEnumerator _WaitForDisable()
    {
        while (activated)
        {
            yield return null;
        }
    }
}
