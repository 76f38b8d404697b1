using System.Linq;
using System.Threading.Tasks;
using CalnoRo.Helpers;
using CalnoRo.Models;
using CalnoRo.ViewModels;
using CalnoRo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace CalnoRo.Tests
{
    /// <summary>J15–J20: notifications, the profile, about, feedback, the page texts and the back button.</summary>
    public class DashboardTests : AppTest
    {
        void OpenAbout()
        {
            StartSignedIn();
            Phone.Tap("Profile");
            Phone.Tap("About");
            WaitForPage<AboutPage>();
        }

        [Fact]
        public void NotificationsListTheNewestPostsFirst()
        {
            StartSignedIn();

            Phone.Tap("Notifications.png");

            WaitForPage<NotificationsPage>();
            // The backend orders posts by their date string, newest first, so the first
            // notification is the newest post.
            var notifications = Phone.WaitFor(() => Items()?.Cast<Notification>().ToArray());
            Assert.Equal(12, notifications.Length);
            Assert.Equal(("Riverside from Above", "A 360 degree view over Riverside."), (notifications[0].post_title, notifications[0].description_));
        }

        [Fact]
        public void NotificationsWithoutAnAnswerSayTheyCannotLoad()
        {
            StartSignedIn();
            LoseTheBackend();

            Phone.Tap("Notifications.png");

            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "Unable to load notifications try again..."));
        }

        [Fact]
        public void ProfileShowsTheUserCompletedRunsAndInvites()
        {
            StartSignedIn();

            Phone.Tap("Profile");

            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "Ann"));
            Assert.NotNull(Phone.Find<Label>(l => l.Text == "ann@example.com"));
            Phone.Tap("Invite friends");
            WaitForPrinted("SHARE Lakeshire RunCation: Find RunCations near you");
            Phone.Tap("Completed Runs");
            WaitForPage<CompletedRunsPage>();
            // The fresh backend holds no runs, so the empty-list message is expected.
            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "You have not completed any runs yet."));
        }

        [Fact]
        public void CompletedRunsWithoutAnAnswerToastThatTheyCannotLoad()
        {
            StartSignedIn();
            Phone.Tap("Profile");
            LoseTheBackend();

            Phone.Tap("Completed Runs");

            WaitForPrinted("TOAST Unable to load Completed Runs.");
        }

        [Fact]
        public void LogoutAsksAndOnlyYesSignsOut()
        {
            StartSignedIn();
            Phone.Tap("Profile");

            Phone.AlertAnswer = false;
            Phone.Tap("Logout");
            WaitForPrinted("ALERT  Are you sure you want to logout? [NO]");
            Assert.IsType<NewDashboard>(Phone.Current);
            Assert.Equal("ann@example.com", Preferences.Get(AppConstants.KEY_EMAIL, null));
            Phone.AlertAnswer = true;
            Phone.Tap("Logout");

            WaitForPage<StartPage>();
            Assert.Null(Preferences.Get(AppConstants.KEY_EMAIL, null));
        }

        [Fact]
        public void AboutShowsVersionTextAndLinks()
        {
            OpenAbout();

            // The text is compared with its markup as is, so the label is expected to hold the raw
            // text.
            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "RunCation finds runs, reads, games and views near you.<p>Made for travellers who run.</p>"));
            Assert.NotNull(Phone.Find<Label>(l => l.Text == AppConstants.Verison));
            Phone.Tap("Send feedback");
            WaitForPage<SendFeedbackPage>();
            Phone.Tap("Back.png");
            Phone.Tap("Privacy Policy");
            WaitForPage<PrivacyPolicyPage>();
            Phone.Tap("Back.png");
            Phone.Tap("Terms of Use");
            WaitForPage<TermsAndConditionsPage>();
        }

        [Fact]
        public void AboutAndTermsLoadersReportTheirSuccess()
        {
            Task<bool> about = null, terms = null;

            // The loaders are called directly through Phone.Do, and each task is expected to
            // finish with true against the working backend.
            Phone.Do(() => (about, terms) = (new AboutViewModel().GetAboutWelmeDor(), new TermsAndConditionsVM().GetTermsAndConditions()));

            Phone.WaitFor(() => about.IsCompleted && terms.IsCompleted);
            Assert.True(about.Result);
            Assert.True(terms.Result);
        }

        [Fact]
        public void FeedbackIsSentThankedAndThePageCloses()
        {
            OpenAbout();
            Phone.Tap("Send feedback");
            WaitForPage<SendFeedbackPage>();

            Phone.Tap("Send");
            WaitForPrinted("ALERT  Please enter feedback!.");
            // The ampersand must reach the backend unchanged. The FEEDBACK line the backend prints
            // is checked against the whole text, with the signed-in name and email.
            Phone.Type("feedbackStr", "More runs by the lake & river, please");
            Phone.Tap("Send");

            WaitForPrinted("ALERT  Thank you for giving your feedback! Successfully Sent!");
            Assert.Contains("FEEDBACK from Ann <ann@example.com>: More runs by the lake & river, please", Phone.Printed);
            WaitForPage<AboutPage>();
        }

        [Fact]
        public void FeedbackWithoutAnAnswerAlertsAndStays()
        {
            OpenAbout();
            Phone.Tap("Send feedback");
            WaitForPage<SendFeedbackPage>();
            LoseTheBackend();

            Phone.Type("feedbackStr", "Hello");
            Phone.Tap("Send");

            WaitForPrinted("ALERT  Something went wrong please try again.");
            Assert.IsType<SendFeedbackPage>(Phone.Current);
        }

        [Fact]
        public void TermsAndPrivacyPagesShowTheirText()
        {
            Phone.Start();

            Phone.Tap("Terms of Use");
            // The terms and privacy pages show the text the backend serves for each page, markup
            // included.
            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "Use the app for personal travel.<p>Content belongs to its organisers.</p>"));
            Phone.Tap("Back.png");
            Phone.Tap("Privacy Policy");

            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "We keep your email and name to run your account.<p>Nothing is sold.</p>"));
        }

        [Fact]
        public void DashboardBackAsksForASecondPressThenLeaves()
        {
            StartSignedIn();
            WaitForPage<NewDashboard>();

            // The first back press only shows a toast and keeps the dashboard; the second press
            // quits.
            Phone.Back();
            WaitForPrinted("TOAST Press back again to exit...");
            Assert.False(Phone.HasQuit);
            Assert.IsType<NewDashboard>(Phone.Current);
            Phone.Back();

            Assert.True(Phone.HasQuit);
        }
    }
}
