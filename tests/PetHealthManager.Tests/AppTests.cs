/*
 * Drives the app end to end: each test opens an AppSession, puts accounts, pets, weights or
 * invites straight into the service's store, then calls Start so the app loads that data, and
 * works the screen through Run while polling with Shows or Until. Tests end by checking the store,
 * the preferences file or the printed ALERT and TOAST lines. Seeding comes before Start because
 * the first screen loads as the app starts. Assertions made right after an action that waits on
 * the service go through Until, since those answers arrive later. ModelTests check AnimalClass and
 * DiagramLinear directly, without the device.
 */
using PetHealthManager.Classes;
using PetHealthManager.Views;
using Xunit;

namespace PetHealthManager.Tests
{
    /// <summary>
    /// What the app does, each task driven through the device stand-in against the pet service
    /// stand-in.
    /// </summary>
    public class AppTests
    {
        [Fact]
        public void Start_opens_login_without_session_and_home_with_one()
        {
            // AppSession deletes the preferences file, so this first app starts with no session.
            // The second signs Ann in before Start, so the app reads her session at startup.
            using (var s = new AppSession().Start())
            {
                s.Shows("== Login", "#btn_login");
            }
            using (var s = new AppSession())
            {
                s.Account("Ann", signIn: true);
                s.Start().Shows("Hello Ann", "#btn_newpet");
            }
        }

        [Fact]
        public void Create_account_stores_session_and_refuses_empty_name()
        {
            using var s = new AppSession().Start();
            // The name is left empty, so the app must alert and send nothing; the store stays
            // empty.
            s.Run("tap btn_switch", "type ent_mail bob@example.org", "type ent_password secret", "tap btn_create");
            Assert.Contains("ALERT Create: Name required", s.Output);
            Assert.Empty(s.Store.Accounts);

            s.Run("type ent_name Bob", "tap btn_create");
            s.Shows("Hello Bob");
            var account = Assert.Single(s.Store.Accounts);
            // The token was issued by the service, so finding it in the preferences shows the app
            // kept the session from the create answer.
            Assert.Contains(account.Token, s.Preferences);
            Assert.Contains("bob@example.org", s.Preferences);
        }

        [Fact]
        public void Login_opens_home_and_wrong_password_stays()
        {
            using var s = new AppSession();
            // The account is made without signIn, so the app starts on login.
            s.Account("Ann");
            s.Start();
            s.Run("type ent_mail ann@example.org", "type ent_password wrong", "tap btn_login");
            // The service refuses a wrong password with 403; the test expects the app to report
            // that as "Server Error" and stay on login.
            AppSession.Until(() => s.Output.Contains("ALERT Login: Server Error"));
            s.Shows("== Login");

            // Only the password is typed again; the mail entry keeps its text from the first try.
            s.Run("type ent_password pw-Ann", "tap btn_login");
            s.Shows("Hello Ann");
        }

        [Fact]
        public void Home_lists_pets_and_invites_and_refresh_reloads()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            s.Pet(ann, "Rex");
            s.Pet(ann, "Mia");
            var bob = s.Account("Bob");
            // Ann is the inviter here, so her home lists the invite as "You Invited Bob".
            s.Store.Invites.Add(new PetApi.StoredInvite { Id = "to-bob", Inviter = ann.Id, Invited = bob.Id });
            s.Start().Shows("Hello Ann", "\"Rex\"", "\"Mia\"", "You Invited Bob");
            // Tom is added after home has loaded and appears only once tapping rv reloads the
            // list.
            s.Pet(ann, "Tom");
            s.Run("tap rv");
            s.Shows("\"Tom\"", "\"Rex\"", "You Invited Bob");
        }

        [Fact]
        public void Expired_session_alerts_clears_preferences_and_opens_login()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            // The account signs in again elsewhere, which gives it a new token.
            ann.Token = "signed-in-elsewhere";
            s.Start().Shows("== Login");
            // The alert and the cleared token can appear at different moments, so the loop waits
            // for both together.
            AppSession.Until(() => s.Output.Contains("ALERT Could not load: Token expired") && !s.Preferences.Contains("token"));
        }

        [Fact]
        public void Add_pet_sends_it_and_refuses_empty_species()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            s.Start().Shows("Hello Ann");
            // The species is left empty, so the pet is refused in the app before anything is sent.
            s.Run("tap btn_newpet", "type ent_name Rex", "tap btn_add");
            Assert.Contains("ALERT Add: Species required", s.Output);
            Assert.Empty(s.Store.Pets);

            s.Run("type ent_species Dog", "type dp_birthdate 2020-05-04", "type pk_gender f", "type ent_tag 42", "tap btn_add");
            s.Shows("Hello Ann");
            var pet = Assert.Single(s.Store.Pets);
            // The birthdate typed as 2020-05-04 must reach the service as that date, and Owner
            // must be Ann.
            Assert.Equal(("Rex", "Dog", new DateTime(2020, 5, 4), "42", "f", ann.Id), (pet.Name, pet.Species, pet.Birthdate, pet.Tag, pet.Gender, pet.Owner));
        }

        [Fact]
        public void Invite_by_mail_accepted_shares_pets_and_decline_removes_it()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            s.Pet(ann, "Rex");
            var bob = s.Account("Bob");
            var cat = s.Account("Cat");
            // The invite from Cat is added first, so both of Bob's invites are listed in store
            // order, Cat's ahead of Ann's.
            s.Store.Invites.Add(new PetApi.StoredInvite { Id = "from-cat", Inviter = cat.Id, Invited = bob.Id });
            s.Start().Shows("Hello Ann");
            // No account has this mail, so the service answers 404 and the app alerts.
            s.Run("tap btn_invite", "type ent_mail nobody@example.org", "tap btn_invite");
            AppSession.Until(() => s.Output.Contains("ALERT Invite a user: Server Error"));
            s.Run("type ent_mail bob@example.org", "tap btn_invite");
            s.Shows("Hello Ann");
            Assert.Contains(s.Store.Invites, i => i.Inviter == ann.Id && i.Invited == bob.Id);

            s.SignIn(bob);
            // This second Start runs against the same service and store but reads Bob's session
            // from the rewritten preferences.
            s.Start().Shows("Invite from Cat", "Invite from Ann");
            // The first ✕ belongs to Cat's invite because it is listed first; Ann's invite is
            // left, so the count drops to 1.
            s.Run("tap ✕");
            AppSession.Until(() => s.Store.Invites.Count == 1);
            AppSession.Until(() => !s.Shows("Invite from Ann").Contains("Invite from Cat"));
            // Accepting adds the share from Ann to Bob, so Rex becomes reachable and listed for
            // Bob, and the invite is removed.
            s.Run("tap btn_accept");
            Assert.DoesNotContain("Invite from", s.Shows("\"Rex\""));
            Assert.Empty(s.Store.Invites);
        }

        [Fact]
        public void Pet_page_shows_details_age_and_gender()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            s.Pet(ann, "Rex", gender: "f");
            s.Start().OpenPet("Rex");
            // The birthdate is three years and one day back, so the age shown is 3 whole years;
            // the last text is what the page shows for gender "f".
            s.Shows("Label \"3\"", DateTime.Today.AddYears(-3).AddDays(-1).ToString("yyyy-MM-dd"), "\uF221");

            // A pet removed since home loaded opens without details and without a crash.
            s.Pet(ann, "Mia");
            // Going back and tapping rv reloads home, so Mia is listed while she still exists in
            // the store.
            s.Run("back", "tap rv");
            s.Shows("\"Mia\"");
            // Mia is removed only from the store; the home list still shows her, so opening her
            // asks the service for a pet it answers with 404.
            s.Store.Pets.RemoveAll(p => p.Name == "Mia");
            s.Run("tap Mia");
            s.Shows("\uF222");
        }

        [Fact]
        public void Weights_last_total_reduce_and_hide()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            // The 250 weights have values 1 to 250 at one-hour steps, so date order and value
            // order agree.
            s.Pet(ann, "Rex", weights: 250);
            s.Start().OpenPet("Rex");
            s.Run("tap btn_weight");
            // With no "all" count the service sends the newest 30, skipping 250 - 30 = 220, so the
            // values run from 221 to 250.
            s.Shows("30 points", "#l_max \"250\"", "#l_min \"221\"", "\"221\"");
            Assert.DoesNotContain("Too many values", s.Device.Show());

            // The total asks for every weight: 250 points, minimum 1.
            s.Run("tap btn_total");
            s.Shows("250 points", "#l_min \"1\"", "Too many values");
            // Each reduce halves the points, rounding up: 250 gives 125, and 125 gives 63.
            s.Run("tap btn_reduce");
            s.Shows("125 points", "#l_max \"249\"", "#l_min \"1\"", "Too many values");
            s.Run("tap btn_reduce");
            string screen = s.Shows("63 points", "#l_max \"249\"", "#l_min \"2\"");
            Assert.DoesNotContain("Too many values", screen);

            // Last goes back to the newest 30, from 221 upward.
            s.Run("tap btn_last");
            s.Shows("30 points", "#l_min \"221\"");
            s.Run("tap btn_total");
            s.Shows("Too many values");
            // Hide removes the notice but keeps all 250 points.
            s.Run("tap btn_hide");
            Assert.DoesNotContain("Too many values", s.Shows("250 points"));
        }

        [Fact]
        public void Add_weight_shows_in_list_and_diagram_and_refuses_non_whole()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            // The two seeded weights are 1 at 01:00 and 2 at 02:00 on 2025-01-01.
            s.Pet(ann, "Rex", weights: 2);
            s.Start().OpenPet("Rex");
            s.Run("tap btn_weight");
            s.Shows("2 points", "2025-01-01 02:00");
            // "abc" is not a whole number, so the app alerts and adds nothing.
            s.Run("tap btn_addweight", "type ent_weight abc", "tap btn_add");
            Assert.Contains("ALERT Error: Weight", s.Output);

            s.Run("type dp_date 2026-02-03", "type tp_time 07:15", "type ent_weight 17", "tap btn_add");
            // The new weight 17 is newer than both seeded ones and larger, so it sets the maximum;
            // the store then holds three weights.
            s.Shows("#btn_last", "3 points", "#l_max \"17\"", "2026-02-03 07:15");
            Assert.Equal(3, s.Store.Weights.Count);
        }

        [Fact]
        public void Swipe_deletes_a_weight()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            s.Pet(ann, "Rex", weights: 2);
            s.Start().OpenPet("Rex");
            s.Run("tap btn_weight");
            s.Shows("2025-01-01 01:00", "2025-01-01 02:00");
            // The row dated 01:00 holds weight 1, so after the swipe only weight 2 is left in the
            // store.
            s.Run("swipe 2025-01-01 01:00");
            AppSession.Until(() => !s.Device.Show().Contains("2025-01-01 01:00"));
            Assert.Equal(2, s.Store.Weights.Single().Weight);
        }

        [Fact]
        public void Delete_pet_needs_exact_name()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            s.Pet(ann, "Rex");
            s.Start().OpenPet("Rex");
            // The check is case-sensitive: "rex" does not match "Rex", so the pet stays.
            s.Run("tap btn_other", "tap btn_deletePet", "type ent_confirm rex", "tap btn_confirmDelete");
            Assert.Single(s.Store.Pets);

            s.Run("type ent_confirm Rex", "tap btn_confirmDelete");
            s.Shows("Hello Ann");
            Assert.Contains("TOAST Pet deleted", s.Output);
            Assert.Empty(s.Store.Pets);
        }

        [Fact]
        public void Profile_shows_user_and_deletes_account()
        {
            using var s = new AppSession();
            s.Account("Ann", signIn: true);
            s.Start().Shows("Hello Ann");
            s.Run("tap btn_profile");
            s.Shows("== Profile", "\"Ann\"", "ann@example.org");
            // The test expects the confirmation question among the printed alerts, the account
            // gone from the store and the token gone from the preferences.
            s.Run("tap btn_deleteProfile");
            s.Shows("== Login");
            Assert.Contains("ALERT delete Profile: Really delete Ann's Profile?", s.Output);
            Assert.Empty(s.Store.Accounts);
            Assert.DoesNotContain("token", s.Preferences);
        }

        [Fact]
        public void Error_report_reaches_the_service()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            s.Start();
            // The handler is called directly, off the device screen; the service stores the report
            // as the user id, a colon and the text, so Ann's id must come from the stored session.
            new EndpointHandler().SendError("boom");
            AppSession.Until(() => s.Store.Errors.Contains(ann.Id + ": boom"));
        }

        [Fact]
        public async Task Get_profile_answers_the_account_and_fails_on_a_wrong_token()
        {
            using var s = new AppSession();
            var ann = s.Account("Ann", signIn: true);
            s.Start().Shows("Hello Ann");
            var profile = await new EndpointHandler().GetProfile();
            Assert.True(profile.success);
            // The service keeps property names as declared, so the answer holds "Mail" with a
            // capital letter.
            Assert.Contains("\"Mail\":\"ann@example.org\"", profile.result);

            ann.Token = "other";
            // With a token the service no longer accepts, the call gives false and an empty
            // result.
            Assert.Equal((false, ""), await new EndpointHandler().GetProfile());
        }
    }

    /// <summary>
    /// The rules the pet views rest on: the age shown and the diagram's labels.
    /// </summary>
    public class ModelTests
    {
        [Fact]
        public void Age_counts_whole_years_only()
        {
            // One day short of five years counts as 4; Update recomputes Age after each change of
            // Birthdate.
            var pet = new AnimalClass { Birthdate = DateTime.Today.AddYears(-5).AddDays(1) };
            pet.Update();
            Assert.Equal(4, pet.Age);
            pet.Birthdate = DateTime.Today.AddYears(-5);
            pet.Update();
            Assert.Equal(5, pet.Age);
        }

        [Fact]
        public void Diagram_answers_max_then_min()
        {
            var diagram = new DiagramLinear();
            // An empty diagram answers (0, 0); for 7, 3 and 9 it answers the maximum 9 first, then
            // the minimum 3.
            Assert.Equal((0, 0), diagram.GetMinMaxInt());
            diagram.UpdateDiagram(new List<DiaValue> { new() { Value = 7 }, new() { Value = 3 }, new() { Value = 9 } });
            Assert.Equal((9, 3), diagram.GetMinMaxInt());
        }
    }
}
