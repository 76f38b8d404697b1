using System.Linq;
using CalnoRo.Helpers;
using CalnoRo.Views;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Social.Data;
using Xunit;

namespace CalnoRo.Tests
{
    /// <summary>J2–J6: the welcome screen, sign-up, log-in, Facebook and the password reset.</summary>
    public class AccountTests : AppTest
    {
        /// <summary>
        /// Waits for the sign-up page to be current before typing into its fields. It does not wait
        /// for the outcome of the final tap, so each caller waits for the page or printed text it
        /// expects.
        /// </summary>
        void SignUp(string name, string email, string password)
        {
            Phone.Tap("Sign up with email");
            WaitForPage<SignUpPage>();
            Phone.Type("uname", name);
            Phone.Type("email", email);
            Phone.Type("pwd", password);
            Phone.Tap("Sign up");
        }

        /// <summary>
        /// Follows the same pattern as SignUp for the log-in page: the first tap on Login opens the
        /// page, and the second submits the form.
        /// </summary>
        void LogIn(string email, string password)
        {
            Phone.Tap("Login");
            WaitForPage<LoginPage>();
            Phone.Type("email", email);
            Phone.Type("pwd", password);
            Phone.Tap("Login");
        }

        void SignUpAndLogOut()
        {
            Phone.Start();
            SignUp("Ann", "ann@example.com", "secret1");
            WaitForPage<NewDashboard>();
            Phone.Tap("Profile");
            Phone.Tap("Logout");
            WaitForPage<StartPage>();
        }

        [Fact]
        public void WelcomeScreenClearsPreferencesLogsOutAndOpensItsLinks()
        {
            // A name saved before start must be gone after it, which shows that the welcome page
            // clears stored preferences.
            Preferences.Set(AppConstants.KEY_USERNAME, "Earlier");

            Phone.Start();

            Assert.Null(Preferences.Get(AppConstants.KEY_USERNAME, null));
            Assert.Contains("FACEBOOK logged out", Phone.Printed);
            Phone.Tap("Login");
            WaitForPage<LoginPage>();
            // Each link is checked by opening its page and then returning with Back.png to the
            // welcome page.
            Phone.Tap("Back.png");
            WaitForPage<StartPage>();
            Phone.Tap("Sign up with email");
            WaitForPage<SignUpPage>();
            Phone.Tap("Back.png");
            WaitForPage<StartPage>();
            Phone.Tap("Terms of Use");
            WaitForPage<TermsAndConditionsPage>();
            Phone.Tap("Back.png");
            Phone.Tap("Privacy Policy");
            WaitForPage<PrivacyPolicyPage>();
        }

        [Fact]
        public void SignUpStoresTheAccountAndOpensDashboardWithTheName()
        {
            Phone.Start();

            SignUp("Ann", " ann@example.com ", "secret1");

            WaitForPage<NewDashboard>();
            Assert.Equal("ann@example.com", Preferences.Get(AppConstants.KEY_EMAIL, null));
            Assert.Equal("Ann", Preferences.Get(AppConstants.KEY_USERNAME, null));
            Assert.NotEmpty(Preferences.Get(AppConstants.KEY_AUTH_TOKEN, null));
            // A POPUP line naming RCLoader is expected among the printed lines, so a loader popup
            // must have been pushed during sign-up.
            Assert.Contains("POPUP RCLoader", Phone.Printed);
            Phone.Tap("Profile");
            Assert.Equal("Ann", Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "Ann")?.Text));
        }

        /// <summary>
        /// Each row leaves one field wrong and names the label that must show its message: an empty
        /// email, an email without a domain, an empty name, and a five-character password against
        /// the six-character minimum.
        /// </summary>
        [Theory]
        [InlineData("Ann", "", "secret1", "emailErr", "Email must not be empty!")]
        [InlineData("Ann", "ann@", "secret1", "emailErr", "Invalid email!")]
        [InlineData("", "ann@example.com", "secret1", "nameErr", "Name must not be empty!")]
        [InlineData("Ann", "ann@example.com", "short", "pwdMinSizeLbl", "Password must have atleast 6 characters!")]
        public void SignUpWithAMistakeShowsItsErrorAndSendsNothing(string name, string email, string password, string errorLabel, string error)
        {
            Phone.Start();

            SignUp(name, email, password);

            var label = Named<Label>(errorLabel);
            Assert.True(label.IsVisible);
            Assert.Equal(error, label.Text);
            Assert.IsType<SignUpPage>(Phone.Current);
            // Logging in with the same details afterwards must fail, which shows that the rejected
            // sign-up never created the account on the backend.
            Phone.Tap("Back.png");
            LogIn("ann@example.com", "secret1");
            WaitForPrinted("Incorrect email or password");
        }

        [Fact]
        public void SignUpWithATakenEmailShowsTheServerMessage()
        {
            SignUpAndLogOut();

            SignUp("Bob", "ANN@example.com", "secret2");

            WaitForPrinted("Email has already been taken");
            Assert.IsType<SignUpPage>(Phone.Current);
            // Pressing back from sign-up must return to the welcome page without quitting the app.
            Phone.Back();
            WaitForPage<StartPage>();
            Assert.False(Phone.HasQuit);
        }

        [Fact]
        public void LogInWithTheSignedUpAccountOpensDashboard()
        {
            SignUpAndLogOut();

            // The backend compares the password exactly and returns the first name given at
            // sign-up as the username, which is why the saved username is Ann.
            LogIn("ann@example.com", "secret1");

            WaitForPage<NewDashboard>();
            Assert.Equal("ann@example.com", Preferences.Get(AppConstants.KEY_EMAIL, null));
            Assert.Equal("Ann", Preferences.Get(AppConstants.KEY_USERNAME, null));
        }

        [Fact]
        public void LogInWithAWrongPasswordShowsAlert()
        {
            Phone.Start();

            // No account exists on the fresh backend, so sign_in answers 401. The app must alert,
            // stay on LoginPage and save no email.
            LogIn("ann@example.com", "wrong-password");

            WaitForPrinted("ALERT Error Incorrect email or password. Please try again.");
            Assert.IsType<LoginPage>(Phone.Current);
            Assert.Null(Preferences.Get(AppConstants.KEY_EMAIL, null));
        }

        [Fact]
        public void LogInAnsweredWithoutSuccessKeepsTheSettings()
        {
            // A second server, on a port the system picks, answers every sign-in with success
            // false and status 200, testing a refusal that is not an HTTP error. The using
            // declaration disposes it at the end of the test.
            using var refusing = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            refusing.MapPost("/api/v1/sign_in", () => Results.Json(new { success = false }));
            refusing.StartAsync().GetAwaiter().GetResult();
            Phone.Start();
            // Waiting for the explore cache before switching ServerUrl makes sure the cache was
            // saved from the real backend. The last assertion then checks that the failed log-in
            // left it in place.
            Phone.WaitFor(() => Preferences.Get(AppConstants.ExploreDataLoad, null));
            AppConstants.ServerUrl = refusing.Urls.First();

            LogIn("ann@example.com", "secret1");

            WaitForPrinted("ALERT Error Incorrect email or password. Please try again.");
            Assert.NotNull(Preferences.Get(AppConstants.ExploreDataLoad, null));
        }

        [Fact]
        public void LogInFieldsCheckedBeforeSending()
        {
            Phone.Start();
            // With both fields empty, both errors must show. Afterwards, an email without a domain
            // must show the invalid-email message even though a password is now given.
            LogIn("", "");

            Assert.Equal("Email must not be empty!", Named<Label>("emailErr").Text);
            Assert.Equal("Password must not be empty!", Named<Label>("passErr").Text);
            Phone.Type("email", "ann@");
            Phone.Type("pwd", "secret1");
            Phone.Tap("Login");
            Assert.Equal("Invalid email!", Named<Label>("emailErr").Text);
            Assert.True(Named<Label>("emailErr").IsVisible);
        }

        [Fact]
        public void LogInPageShowsPasswordOpensResetPageAndSignUp()
        {
            Phone.Start();
            Phone.Tap("Login");
            WaitForPage<LoginPage>();

            // showpassword and hidepassword toggle IsPassword on the same pwd entry.
            Phone.Tap("showpassword");
            Assert.False(Named<Entry>("pwd").IsPassword);
            Phone.Tap("hidepassword");
            Assert.True(Named<Entry>("pwd").IsPassword);
            // Forgot Password opens the in-app web page, whose header and printed WEB line carry
            // the reset address.
            Phone.Tap("Forgot Password?");
            Assert.Equal("Forgot Password", WebPageTitle());
            Assert.Contains("WEB https://www.app.accounts-portal.example/users/password/new", Phone.Printed);
            Phone.Tap("Back.png");
            Phone.Tap("New to RunCation? Signup");
            WaitForPage<SignUpPage>();
        }

        [Fact]
        public void FacebookUserWithoutEmailIsStoredAndShownOnTheProfile()
        {
            // The fifth argument is null. The test then expects the Facebook id 1234 to be saved
            // as KEY_FB_ID and to appear in the saved email, the profile to show the full name and
            // picture, and no label to show that saved email.
            Phone.FacebookUser = new FacebookUser("1234", "token", "Fay", "Book", null, "https://media.example/fay.jpg");
            Phone.Start();

            Phone.Tap("Connect with facebook");

            WaitForPage<NewDashboard>();
            Assert.Equal("1234", Preferences.Get(AppConstants.KEY_FB_ID, null));
            Assert.Contains("1234", Preferences.Get(AppConstants.KEY_EMAIL, null));
            Phone.Tap("Profile");
            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "Fay Book"));
            Assert.Null(Phone.Find<Label>(l => l.Text == Preferences.Get(AppConstants.KEY_EMAIL, null)));
            Assert.Equal("https://media.example/fay.jpg", ((UriImageSource)Phone.Find<Image>(i => i.Source is UriImageSource).Source).Uri.ToString());
        }

        [Fact]
        public void FacebookSignInFailureShowsItsMessage()
        {
            Phone.Start();

            // Phone.FacebookUser is left unset here, and the test expects the failure alert while
            // the welcome page stays current.
            Phone.Tap("Connect with facebook");

            WaitForPrinted("ALERT  Facebook sign-in failed");
            Assert.IsType<StartPage>(Phone.Current);
        }

        [Fact]
        public void ResetPasswordForAKnownEmailAlertsAndCloses()
        {
            Phone.Start();
            SignUp("Ann", "ann@example.com", "secret1");
            WaitForPage<NewDashboard>();
            // ForgotPasswordPage is pushed as a modal through Phone.Do instead of being reached by
            // taps.
            Phone.Do(() => Phone.Current.Navigation.PushModalAsync(new ForgotPasswordPage()));
            WaitForPage<ForgotPasswordPage>();

            Phone.Tap("Submit");
            Assert.Equal("Email must not be empty!", Named<Label>("emailErr").Text);
            Phone.Type("email", "ann@");
            Phone.Tap("Submit");
            Assert.Equal("Invalid email!", Named<Label>("emailErr").Text);
            Phone.Type("email", "bob@example.com");
            Phone.Tap("Submit");
            WaitForPrinted("ALERT  Something went wrong please try again.");
            Phone.Type("email", "ann@example.com");
            Phone.Tap("Submit");

            WaitForPrinted("ALERT  Email sent successfully");
            WaitForPage<NewDashboard>();
        }
    }
}
