// Stand-in for the remote pet service that the app's EndpointHandler calls: an ASP.NET Core minimal
// API on 127.0.0.1 only, its data kept in memory. Every answer is computed from the requests it got.
using System.Globalization;
using System.Text.Json;

namespace PetApi
{
    public class Account
    {
        public string Id = "", Name = "", Mail = "", Password = "", Token = "", Register = "";
    }

    public class StoredPet
    {
        public string Id = "", Owner = "", Name = "", Species = "", Tag = "", Gender = "";
        public DateTime Birthdate;
    }

    public class StoredWeight
    {
        public long Id;
        public string Pet = "";
        public int Weight;
        public DateTime Date;
    }

    public class StoredInvite
    {
        public string Id = "", Inviter = "", Invited = "";
    }

    /// <summary>
    /// Everything the service holds; one lock guards it all.
    /// </summary>
    public class PetStore
    {
        public List<Account> Accounts = new();
        public List<StoredPet> Pets = new();
        public List<StoredWeight> Weights = new();
        public List<StoredInvite> Invites = new();
        /// <summary>(owner, user): the owner's pets are shared with the user.</summary>
        public HashSet<(string, string)> Shares = new();
        public List<string> Errors = new();
        public long NextWeightId = 1;
    }

    public static class PetService
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The service with its endpoints; without --urls it listens on 127.0.0.1:5080.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            builder.Services.AddSingleton<PetStore>();
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            var app = builder.Build();
            var store = app.Services.GetRequiredService<PetStore>();

            app.MapPost("/v1/account", async (HttpRequest r) => Handle(store, await Fields(r), false, (f, _) =>
            {
                if (f("name") == "" || f("mail") == "" || f("pw") == "")
                {
                    return Refuse(400, "name, mail and pw required");
                }
                if (store.Accounts.Any(a => a.Mail == f("mail")))
                {
                    return Refuse(409, "mail already used");
                }
                var account = new Account { Id = NewId(), Name = f("name"), Mail = f("mail"), Password = f("pw"), Token = NewId(), Register = DateTime.UtcNow.ToString("yyyy-MM-dd") };
                store.Accounts.Add(account);
                return LoginResult(account);
            }));

            app.MapDelete("/v1/account", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
            {
                var pets = store.Pets.Where(p => p.Owner == user.Id).Select(p => p.Id).ToHashSet();
                store.Weights.RemoveAll(w => pets.Contains(w.Pet));
                store.Pets.RemoveAll(p => p.Owner == user.Id);
                store.Invites.RemoveAll(i => i.Inviter == user.Id || i.Invited == user.Id);
                store.Shares.RemoveWhere(s => s.Item1 == user.Id || s.Item2 == user.Id);
                store.Accounts.Remove(user);
                return Results.Json("deleted");
            }));

            app.MapPost("/v1/login", async (HttpRequest r) => Handle(store, await Fields(r), false, (f, _) =>
            {
                var account = store.Accounts.FirstOrDefault(a => a.Mail == f("mail") && a.Password == f("pw"));
                if (account == null)
                {
                    return Refuse(403, "mail/pw wrong");
                }
                // A new token ends the account's earlier session.
                account.Token = NewId();
                return LoginResult(account);
            }));

            app.MapGet("/v1/total", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
            {
                var animals = store.Pets.Where(p => Reachable(store, p, user)).Select(Details).ToArray();
                var invites = store.Invites.Where(i => i.Inviter == user.Id || i.Invited == user.Id).Select(i => new
                {
                    InviteId = i.Id,
                    Inviter = i.Inviter,
                    InviterName = NameOf(store, i.Inviter),
                    Invited = i.Invited,
                    InvitedName = NameOf(store, i.Invited)
                }).ToArray();
                return Results.Json(new { Animals = animals, Invites = invites });
            }));

            app.MapPost("/v1/pet", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
            {
                if (f("name") == "" || f("spec") == "" || !DateTime.TryParseExact(f("birth"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime birth))
                {
                    return Refuse(400, "name, spec and birth as yyyy-MM-dd required");
                }
                var pet = new StoredPet { Id = NewId(), Owner = user.Id, Name = f("name"), Species = f("spec"), Birthdate = birth, Tag = f("tag"), Gender = f("gender") };
                store.Pets.Add(pet);
                return Results.Json(pet.Id);
            }));

            app.MapGet("/v1/pet", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
                WithPet(store, f, user, pet => Results.Json(new { Details = Details(pet), VetDetails = Array.Empty<object>(), WeightDetails = WeightsOf(store, pet, "") }))));

            app.MapDelete("/v1/pet", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
                WithPet(store, f, user, pet =>
                {
                    store.Weights.RemoveAll(w => w.Pet == pet.Id);
                    store.Pets.Remove(pet);
                    return Results.Json("deleted");
                })));

            app.MapPost("/v1/weight", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
                WithPet(store, f, user, pet =>
                {
                    if (!DateTime.TryParseExact(f("time"), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time) || !int.TryParse(f("weight"), out int weight))
                    {
                        return Refuse(400, "time as yyyy-MM-dd HH:mm and a whole weight required");
                    }
                    var entry = new StoredWeight { Id = store.NextWeightId++, Pet = pet.Id, Weight = weight, Date = time };
                    store.Weights.Add(entry);
                    return Results.Json(entry.Id);
                })));

            app.MapGet("/v1/weight", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
                WithPet(store, f, user, pet => Results.Json(WeightsOf(store, pet, f("count"))))));

            app.MapDelete("/v1/weight", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
                WithPet(store, f, user, pet =>
                {
                    int removed = store.Weights.RemoveAll(w => w.Pet == pet.Id && w.Id.ToString() == f("weightid"));
                    return removed == 0 ? Refuse(404, "weight not found") : Results.Json("deleted");
                })));

            app.MapPost("/v1/invite", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
            {
                var invited = store.Accounts.FirstOrDefault(a => a.Mail == f("mail"));
                if (invited == null || invited == user)
                {
                    return Refuse(404, "no other account with this mail");
                }
                var invite = new StoredInvite { Id = NewId(), Inviter = user.Id, Invited = invited.Id };
                store.Invites.Add(invite);
                return Results.Json(invite.Id);
            }));

            app.MapPost("/v1/acceptinvite", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
            {
                var invite = store.Invites.FirstOrDefault(i => i.Id == f("invite") && i.Invited == user.Id);
                if (invite == null)
                {
                    return Refuse(404, "invite not found");
                }
                store.Shares.Add((invite.Inviter, invite.Invited));
                store.Invites.Remove(invite);
                return Results.Json("accepted");
            }));

            app.MapPost("/v1/declineinvite", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
            {
                int removed = store.Invites.RemoveAll(i => i.Id == f("invite") && (i.Invited == user.Id || i.Inviter == user.Id));
                return removed == 0 ? Refuse(404, "invite not found") : Results.Json("declined");
            }));

            app.MapGet("/v1/profile", async (HttpRequest r) => Handle(store, await Fields(r), true, (f, user) =>
                Results.Json(new { Id = user.Id, Name = user.Name, Mail = user.Mail, Register = user.Register })));

            app.MapPost("/v1/error", async (HttpRequest r) => Handle(store, await Fields(r), false, (f, _) =>
            {
                string report = f("user") + ": " + f("error");
                store.Errors.Add(report);
                Console.WriteLine("ERROR " + report);
                return Results.Json("kept");
            }));

            return app;
        }

        /// <summary>
        /// Runs one request under the store's lock; with signedIn, the user/token pair must fit.
        /// </summary>
        private static IResult Handle(PetStore store, Func<string, string> f, bool signedIn, Func<Func<string, string>, Account, IResult> action)
        {
            lock (store)
            {
                var user = store.Accounts.FirstOrDefault(a => a.Id == f("user") && a.Token == f("token"));
                if (signedIn && (user == null || f("token") == ""))
                {
                    return Refuse(403, "token/id wrong");
                }
                return action(f, user!);
            }
        }

        /// <summary>
        /// The request's fields: the form of a POST, the query otherwise.
        /// </summary>
        private static async Task<Func<string, string>> Fields(HttpRequest r)
        {
            if (r.HasFormContentType)
            {
                var form = await r.ReadFormAsync();
                return key => form[key].ToString();
            }
            return key => r.Query[key].ToString();
        }

        private static IResult WithPet(PetStore store, Func<string, string> f, Account user, Func<StoredPet, IResult> action)
        {
            var pet = store.Pets.FirstOrDefault(p => p.Id == f("pet"));
            if (pet == null || !Reachable(store, pet, user))
            {
                return Refuse(404, "pet not found");
            }
            return action(pet);
        }

        /// <summary>
        /// A pet is reachable by its owner and by users who accepted an invite from its owner.
        /// </summary>
        private static bool Reachable(PetStore store, StoredPet pet, Account user)
        {
            return pet.Owner == user.Id || store.Shares.Contains((pet.Owner, user.Id));
        }

        /// <summary>
        /// The pet's weights in date order: all for count "all", else the newest 30.
        /// </summary>
        private static object[] WeightsOf(PetStore store, StoredPet pet, string count)
        {
            var weights = store.Weights.Where(w => w.Pet == pet.Id).OrderBy(w => w.Date).ThenBy(w => w.Id).ToList();
            if (count != "all")
            {
                weights = weights.Skip(Math.Max(0, weights.Count - 30)).ToList();
            }
            return weights.Select(w => (object)new { Id = w.Id, Weight = w.Weight, Date = w.Date }).ToArray();
        }

        private static object Details(StoredPet pet)
        {
            return new { Id = pet.Id, Name = pet.Name, Species = pet.Species, Birthdate = pet.Birthdate, Tag = pet.Tag, Gender = pet.Gender };
        }

        private static IResult LoginResult(Account account)
        {
            return Results.Json(new { Id = account.Id, Token = account.Token, Name = account.Name, Register = account.Register });
        }

        private static string NameOf(PetStore store, string id)
        {
            return store.Accounts.FirstOrDefault(a => a.Id == id)?.Name ?? "";
        }

        private static IResult Refuse(int status, string why)
        {
            return Results.Json(why, statusCode: status);
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
