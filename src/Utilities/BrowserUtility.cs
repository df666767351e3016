/*
 * Adds a bindable attached property to WPF WebView2 controls. When it changes to a non-blank
 * string, the engine is made ready first. A URL ending in .pdf is then opened directly, and any
 * other URL is shown as a centred image in a small HTML page. On other elements, or for null or
 * whitespace values, nothing happens.
 */
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Net;
using System.Windows;

namespace SchoolUI.Utilities
{
    public static class BrowserUtility
    {
        public static readonly DependencyProperty BindableSourceProperty =
            DependencyProperty.RegisterAttached("BindableSource", typeof(string), typeof(BrowserUtility), new PropertyMetadata(null, OnBindableSourceChanged));

        public static string GetBindableSource(DependencyObject obj) => (string)obj.GetValue(BindableSourceProperty);
        public static void SetBindableSource(DependencyObject obj, string value) => obj.SetValue(BindableSourceProperty, value);

        /// <summary>
        /// The handler is async void because WPF property-changed callbacks return void. Any
        /// exception, including one from engine start-up, is caught below and dropped.
        /// </summary>
        private static async void OnBindableSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is WebView2 browser && e.NewValue is string url && !string.IsNullOrWhiteSpace(url))
            {
                try
                {
                    if (browser.CoreWebView2 == null) await browser.EnsureCoreWebView2Async();

                    // Only the suffix is checked, and case is ignored: "report.PDF" is opened
                    // directly, while "report.pdf?v=2" ends in "=2" and goes to the image page.
                    if (url.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        browser.CoreWebView2.Navigate(url);
                    }
                    else
                    {
                        RenderImageInBrowser(browser, url);
                    }
                }
                catch (Exception) { /* Fail silently if engine missing */ }
            }
        }

        private static void RenderImageInBrowser(WebView2 browser, string url)
        {
            // The doubled braces are literal CSS braces in the interpolated string. HtmlEncode
            // stops quotes in the URL from closing the src attribute.
            string html = $@"
            <html>
            <head>
                <style>
                    body {{ 
                        margin: 0; background: #f4f4f4; 
                        display: flex; justify-content: center; align-items: center; 
                        height: 100vh; overflow: hidden;
                    }}
                    .frame {{ 
                        background: white; padding: 10px; border-radius: 8px;
                        box-shadow: 0 4px 15px rgba(0,0,0,0.1);
                        max-width: 90%; max-height: 90%;
                    }}
                    img {{ max-width: 100%; max-height: 100%; object-fit: contain; }}
                </style>
            </head>
            <body>
                <div class='frame'><img src='{WebUtility.HtmlEncode(url)}' /></div>
            </body>
            </html>";
            browser.NavigateToString(html);
        }
    }
}
