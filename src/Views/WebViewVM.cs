/*
 * Holds a replaceable delegate that takes a JavaScript string and returns its result string as a
 * task.
 */
using System;
using System.Threading.Tasks;

namespace CalnoRo.Views
{
    public class WebViewVM
    {
        private Func<string, Task<string>> _evaluateJavascript;
        public Func<string, Task<string>> EvaluateJavascript
        {
            get => _evaluateJavascript;
            set => _evaluateJavascript = value;
        }
    }
}
