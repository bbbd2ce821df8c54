/*
 * Keeps one loading dialog, built on the first Show with the localized "Loading" text as its body
 * and no title, and shows or hides it. Hide does nothing before the first Show.
 */
using MaterialUI;
using SmartLocalization;
using UnityEngine;

public static class LoadingDialog
{
    private static DialogProgress dialog;

    public static void Show()
    {
        if (dialog == null)
        {
            dialog = new GameObject("LoadingDialog").AddComponent<DialogProgress>();
            dialog.Initialize(LanguageManager.Instance.GetTextValue("Loading"), null, null, false);
        }
        dialog.Show();
    }

    public static void Hide()
    {
        if (dialog != null)
        {
            dialog.Hide();
        }
    }
}
