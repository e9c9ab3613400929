using System.Net.Http.Json;
using System.Text.Json;
using DeviceHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PetApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PetHealthManager.Tests
{
    /// <summary>
    /// One test's world: the pet service stand-in on a free loopback port, a fresh preferences file,
    /// and the app started on the device stand-in once Start is called.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly WebApplication api;
        private readonly string preferences = Path.GetTempFileName();
        private readonly StringWriter output = new();
        private readonly HttpClient http = new();
        public readonly PetStore Store;
        public Host Device = null!;

        public AppSession()
        {
            api = PetService.Build(new[] { "--urls", "http://127.0.0.1:0" });
            api.StartAsync().GetAwaiter().GetResult();
            Store = api.Services.GetRequiredService<PetStore>();
            http.BaseAddress = new Uri(api.Urls.First());
            Environment.SetEnvironmentVariable("PET_API_URL", api.Urls.First());
            Environment.SetEnvironmentVariable("DEVICE_PREFERENCES", preferences);
            File.Delete(preferences);
            Console.SetOut(TextWriter.Synchronized(output));
        }

        /// <summary>What the device wrote out: alerts, toasts.</summary>
        public string Output => output.ToString();

        public AppSession Start()
        {
            Device = Host.Start();
            return this;
        }

        /// <summary>Creates an account on the service; with signIn, stores its session on the device.</summary>
        public Account Account(string name, bool signIn = false)
        {
            var answer = http.PostAsync("/v1/account", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "name", name }, { "mail", name.ToLower() + "@example.org" }, { "pw", "pw-" + name }
            })).GetAwaiter().GetResult();
            Assert.True(answer.IsSuccessStatusCode);
            var account = Store.Accounts.Single(a => a.Name == name);
            if (signIn)
            {
                SignIn(account);
            }
            return account;
        }

        /// <summary>Stores the account's session on the device, as a sign-in leaves it.</summary>
        public void SignIn(Account account)
        {
            File.WriteAllText(preferences, JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "token", account.Token }, { "id", account.Id }, { "name", account.Name }, { "mail", account.Mail }
            }));
        }

        public StoredPet Pet(Account owner, string name, string gender = "m", int weights = 0)
        {
            var pet = new StoredPet { Id = Guid.NewGuid().ToString("N"), Owner = owner.Id, Name = name, Species = "Dog", Birthdate = DateTime.Today.AddYears(-3).AddDays(-1), Tag = "T-" + name, Gender = gender };
            lock (Store)
            {
                Store.Pets.Add(pet);
                for (int i = 1; i <= weights; i++)
                {
                    Store.Weights.Add(new StoredWeight { Id = Store.NextWeightId++, Pet = pet.Id, Weight = i, Date = new DateTime(2025, 1, 1).AddHours(i) });
                }
            }
            return pet;
        }

        /// <summary>Taps the pet on home and waits until its details have loaded.</summary>
        public void OpenPet(string name)
        {
            Shows("\"" + name + "\"");
            Run("tap " + name);
            Shows("== " + name, "T-" + name);
        }

        /// <summary>Polls the screen until it shows every text, within ten seconds.</summary>
        public string Shows(params string[] texts)
        {
            string screen = "";
            Until(() => texts.All((screen = Device.Show()).Contains));
            // Work on the main thread that threw is printed, not raised: it fails the test here.
            Assert.DoesNotContain("EXCEPTION", Output);
            return screen;
        }

        public static void Until(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                Assert.Equal("", Device.Run(line));
            }
        }

        public string Preferences => File.Exists(preferences) ? File.ReadAllText(preferences) : "";

        public void Dispose()
        {
            Thread.Sleep(200);
            Until(() => Host.IsIdle);
            api.StopAsync().GetAwaiter().GetResult();
            File.Delete(preferences);
        }
    }
}
