// Stand-in for Acr.UserDialogs' ActionSheetConfig and ActionSheetOption (the package is not served here).
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; }
        public Action Action { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
        public ActionSheetOption Cancel { get; set; }

        /// <summary>
        /// This stub ignores icon; Acr.UserDialogs stores it on the added option.
        /// </summary>
        public ActionSheetConfig Add(string text, Action action, string icon = null)
        {
            Options.Add(new ActionSheetOption(text, action));
            return this;
        }

        public ActionSheetConfig SetCancel(string text)
        {
            Cancel = new ActionSheetOption(text, null);
            return this;
        }
    }
}
