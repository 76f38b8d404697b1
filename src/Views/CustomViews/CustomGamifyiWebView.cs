/*
 * Subclasses the Xamarin.Forms WebView with a bindable delegate that runs a script string and
 * asynchronously returns a string result.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalnoRo.Views.CustomViews
{
    public class CustomGamifyiWebView : WebView
    {
        /// <summary>
        /// OneWayToSource pushes the view's delegate out to the bound source; it stays null until
        /// something assigns it.
        /// </summary>
        public static BindableProperty EvaluateJavascriptProperty = BindableProperty.Create("EvaluateJavascript", typeof(Func<string, Task<string>>), typeof(CustomGamifyiWebView), null, BindingMode.OneWayToSource);

        public new Func<string, Task<string>> EvaluateJavascript
        {
            get { return (Func<string, Task<string>>)GetValue(EvaluateJavascriptProperty); }
            set { SetValue(EvaluateJavascriptProperty, value); }
        }
    }
}
