/*
 * Shows a dialog whose progress indicator drains from full to empty over DismissTime seconds of
 * real time. When it reaches empty, the dialog hides itself and raises TimeOut. The parameterless
 * Initialize routes clicks on the bound button into the ButtonClick event. The overload passes the
 * texts to the base dialog, sets the duration and can add one extra ButtonClick listener.
 */
using System.Collections.Generic;
using MaterialUI;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class CountDownDialog : DialogProgress
{
    public const string PrefabPath = "Dialogs/CountDown";

    [SerializeField]
    private Button m_Button;

    public float DismissTime = 5f;

    public DialogEvent TimeOut;
    public DialogEvent ButtonClick;

    public Button Button { get { return m_Button; } set { m_Button = value; } }

    /// <summary>
    /// The optional listener is added to the ButtonClick event, not to the button's onClick. It
    /// therefore runs whenever OnButtonClicked raises that event.
    /// </summary>
    public void Initialize(string bodyText, string titleText, ImageData icon, float dismissTime, bool startStationaryAtZero = true, UnityEngine.Events.UnityAction onAffirmativeButtonClicked = null)
    {
        base.Initialize(bodyText, titleText, icon, startStationaryAtZero);

        DismissTime = dismissTime;

        // Add affirmative button if we have actions and strings for it
        if (onAffirmativeButtonClicked != null)
        {
            ButtonClick.AddListener(onAffirmativeButtonClicked);
        }
    }

    public override void Show()
    {
        base.Show();

        // The countdown runs on the MovementEffects Update segment. Its loop ends once isShown
        // turns false, so hiding the dialog early also ends it.
        Timing.RunCoroutine(CountingDown(), Segment.Update);
    }

    public override void Initialize()
    {
        base.Initialize();

        if (m_Button != null)
        {
            m_Button.onClick.AddListener(OnButtonClicked);
        }
    }

    private void OnButtonClicked()
    {
        ButtonClick.Invoke();
    }

    private IEnumerator<float> CountingDown()
    {
        if (progressIndicator == null)
        {
            Debug.LogWarning("progressIndicator didn't setup", this);
            yield break;
        }
        progressIndicator.SetProgress(1f, true);
        var startTime = Time.realtimeSinceStartup;
        while (isShown)
        {
            yield return 0.0f;

            // Example: with DismissTime 5 and 2 seconds elapsed, progress is 1 - 0.4 = 0.6. The
            // clamp makes it exactly 0 once the elapsed time reaches DismissTime, which the
            // equality test below relies on.
            float progress =  1f - Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / DismissTime);
            progressIndicator.SetProgress(progress, true);
            // The dialog is hidden before TimeOut is raised, and the loop breaks at once.
            if (progress == 0f)
            {
                Hide();
                TimeOut.Invoke();
                break;
            }
        }
    }

    /// <summary>
    /// A serializable parameterless UnityEvent, so TimeOut and ButtonClick can be wired in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class DialogEvent : UnityEngine.Events.UnityEvent
    {

    }
}
