// Stand-in for Acr.UserDialogs' PromptConfig and PromptResult (the package is not served here).
using System;

namespace Acr.UserDialogs
{
    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsCancellable { get; set; }
        public Action<PromptResult> OnAction { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }
}
