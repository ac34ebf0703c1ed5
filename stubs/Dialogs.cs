// Plain stand-in for the asset-store dialog library UI.Dialogs: not the library. A dialog prints its
// title and text instead of showing them, and its buttons hold no localized parts.
using System;

namespace UI.Dialogs
{
    public class uDialog : UnityEngine.MonoBehaviour
    {
        string title = string.Empty;

        public static uDialog NewDialog(string dialogName, UnityEngine.Transform parent = null)
        {
            return new UnityEngine.GameObject(dialogName).AddComponent<uDialog>();
        }

        public uDialog SetTitleText(string text, bool localize)
        {
            title = text;
            return this;
        }

        public uDialog SetDimensions(float width, float height)
        {
            return this;
        }

        public uDialog SetContentText(string text)
        {
            Console.WriteLine("Dialog: " + title + ": " + text);
            return this;
        }

        public uDialog AddButton(string text, Action<uDialog> onClick, bool closeDialogOnClick, bool localize)
        {
            return this;
        }
    }
}
