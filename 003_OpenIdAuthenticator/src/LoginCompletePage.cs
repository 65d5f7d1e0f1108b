/*
 * Builds the HTML page shown in the auth window after sign-in, and holds the window size that the
 * browser launcher also passes as --window-size. Each read of Html fills the template's {{LOGO}},
 * {{WIN_W}} and {{WIN_H}} placeholders. The page's script then resizes and centres the window and
 * closes it after a countdown.
 */
namespace OpenIdAuthenticator
{
    /// <summary>
    /// Self-contained "Login complete" page shown after the user has signed in;
    /// it counts down and closes its window automatically.
    /// </summary>
    internal static class LoginCompletePage
    {
        /// <summary>Target size of the app-mode auth window (also applied on the page itself).</summary>
        public const int WindowWidth = 420;
        /// <summary>
        /// Both constants feed the launcher's --window-size switch and the page's resize script, so
        /// the two sizes stay in step.
        /// </summary>
        public const int WindowHeight = 400;

        /// <summary>
        /// Verbatim string, so every HTML quote is doubled. The 232px top padding leaves room for
        /// the logo drawn at the top. The countdown starts at 10 both in the span text and in the
        /// script's seconds variable, so both must change together. Centring example: with
        /// availWidth 1920 and width 420, left = round((1920 - 420) / 2) = 750. The page text tells
        /// the user to close the window manually, because the browser may ignore window.close().
        /// </summary>
        private const string Template = @"<!DOCTYPE html>
<html lang=""en"">
<head>
    <meta charset=""utf-8"" />
    <meta name=""viewport"" content=""width=device-width, initial-scale=1"" />
    <title>Login Complete</title>
    <style>
        html, body {
            margin: 0;
            height: 100%;
            font-family: 'Segoe UI', 'Segoe UI Light', Tahoma, Geneva, Verdana, sans-serif;
        }
        .splash {
            position: relative;
            box-sizing: border-box;
            min-height: 100vh;
            background-color: #01072B;
            background-image: url(""{{LOGO}}"");
            background-repeat: no-repeat;
            background-position: center top;
            background-size: contain;
            color: #ffffff;
            padding: 232px 28px 28px;
            display: flex;
            flex-direction: column;
            justify-content: flex-start;
        }
        .product {
            font-weight: 300;
            font-size: 26px;
            color: rgba(255,255,255,0.92);
        }
        .status {
            margin-top: 14px;
            font-size: 13px;
            font-weight: 300;
            color: rgba(255,255,255,0.92);
        }
        .status div { margin: 2px 0; }
        .status .countdown { font-weight: 600; }
        /* bottom accent bar */
        .accent {
            position: absolute;
            left: 0;
            right: 0;
            bottom: 0;
            height: 6px;
            background: #008F9F;
        }
    </style>
</head>
<body>
    <div class=""splash"">
        <div class=""product"">MitaTia EMS</div>

        <div class=""status"">
            <div>Login complete. You have been signed in successfully.</div>
            <div>The MitaTia application is now launching. This window will close automatically in <span class=""countdown"" id=""count"">10</span> seconds &mdash; you can safely close it now if it doesn't close on its own.</div>
        </div>

        <div class=""accent""></div>
    </div>
    <script>
        // Ensure the window opens at a comfortable size (profile may remember older bounds).
        (function () {
            var w = {{WIN_W}}, h = {{WIN_H}};
            try {
                var left = Math.max(0, Math.round((screen.availWidth - w) / 2));
                var top = Math.max(0, Math.round((screen.availHeight - h) / 2));
                window.resizeTo(w, h);
                window.moveTo(left, top);
            } catch (e) { /* ignore if blocked by the browser */ }
        })();

        var seconds = 10;
        var el = document.getElementById('count');
        var timer = setInterval(function () {
            seconds--;
            if (el) el.textContent = seconds;
            if (seconds <= 0) {
                clearInterval(timer);
                window.close();
            }
        }, 1000);
    </script>
</body>
</html>";

        /// <summary>
        /// Full HTML document with the logo and window size filled in.
        /// </summary>
        public static string Html
        {
            get
            {
                // Rebuilt on every access. When BrandLogo.DataUri is empty, the CSS becomes
                // url(""), so no logo is shown and the background colour stays.
                return Template
                    .Replace("{{LOGO}}", BrandLogo.DataUri)
                    .Replace("{{WIN_W}}", WindowWidth.ToString())
                    .Replace("{{WIN_H}}", WindowHeight.ToString());
            }
        }
    }
}
