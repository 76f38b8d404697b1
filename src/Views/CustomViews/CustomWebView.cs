/*
 * Subclasses WebView with its own bindable script-evaluation delegate, taking a script string and
 * returning a string task.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalnoRo.Views.CustomViews
{
    public class CustomWebView : WebView
    {
        /// <summary>
        /// Values flow only from the view to its binding source, so a bound view model receives the
        /// delegate.
        /// </summary>
        public static BindableProperty EvaluateJavascriptProperty = BindableProperty.Create("EvaluateJavascript", typeof(Func<string, Task<string>>), typeof(CustomWebView), null, BindingMode.OneWayToSource);

        public new Func<string, Task<string>> EvaluateJavascript
        {
            get { return (Func<string, Task<string>>)GetValue(EvaluateJavascriptProperty); }
            set { SetValue(EvaluateJavascriptProperty, value); }
        }
    }
}
