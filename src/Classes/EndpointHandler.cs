/*
 * Wraps the app's HTTP API: most public methods read the stored "id" and "token" from Preferences,
 * send a form-encoded POST, a GET or a DELETE to a path appended to url, and turn the response
 * into a bool, a tuple or a deserialized model. Many failed responses have their body read as a
 * JSON string and passed to DecideErrorAction, which returns the user to the login page when the
 * server reports a bad token or id. Each request method other than SendError catches exceptions
 * and reports them through SendError, so callers get a false or empty result instead. All requests
 * of one instance share a single HttpClient.
 */
using CommunityToolkit.Maui.Alerts;
using PetHealthManager.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace PetHealthManager.Classes
{
    public class EndpointHandler
    {
        /// <summary>
        /// Base address, taken from the PET_API_URL environment variable when set, otherwise a
        /// built-in default; paths such as "/v1/login" are joined by plain concatenation, so a
        /// value ending in '/' yields "//v1/login".
        /// </summary>
        private string url = Environment.GetEnvironmentVariable("PET_API_URL") ?? "https://pet.api.example";
        /// <summary>
        /// One client serves every request this instance makes, including error reports from
        /// SendError.
        /// </summary>
        private HttpClient client = new();
        public EndpointHandler()
        {
            // Requests running past 10 seconds are cancelled; the resulting exception lands in the
            // calling method's catch and is reported like any other failure.
            client.Timeout = TimeSpan.FromSeconds(10);
        }

        /// <summary>
        /// Registers an account with form fields name, mail and pw; a non-success status or an
        /// exception gives (false, empty result), otherwise the JSON body is returned. Unlike
        /// LoginToAccount, success here does not require a non-empty Id.
        /// </summary>
        public async Task<(bool success, LoginRequestResult result)> CreateAccount(string name, string email, string password)
        {
            LoginRequestResult result = new();
            try
            {
                var values = new Dictionary<string, string>
                {
                    { "name", name },
                    { "mail", email },
                    { "pw", password }
                };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(url + "/v1/account", content);
                if (!response.IsSuccessStatusCode)
                {
                    return (false, result);
                }
                var responseString = await response.Content.ReadAsStringAsync();
                // Deserialize returns null for a body of literal null, hence the fallback;
                // malformed JSON throws instead and the catch returns false.
                result = JsonSerializer.Deserialize<LoginRequestResult>(responseString) ?? new LoginRequestResult();
                return (true, result);
            }
            catch (Exception ex)
            {
                // SendError is async void, so this call does not wait for the report before the
                // method falls through to return false.
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return (false, result);
        }

        /// <summary>
        /// Logs in with mail and pw and maps the response into a PersonInfo; a success status alone
        /// is not enough, the returned Id must also be non-empty.
        /// </summary>
        public async Task<(bool success, PersonInfo result)> LoginToAccount(string email, string password)
        {

            try
            {
                var values = new Dictionary<string, string>
                {
                    { "mail", email },
                    { "pw", password }
                };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(url + "/v1/login", content);
                if (!response.IsSuccessStatusCode)
                {
                    return (false, new PersonInfo());
                }
                var responseString = await response.Content.ReadAsStringAsync();
                // Default serializer options match names case-sensitively, so the response keys
                // must read exactly "Id", "Token", "Name", "Register".
                var result = JsonSerializer.Deserialize<LoginRequestResult>(responseString) ?? new LoginRequestResult();
                // Id defaults to "", so a missing Id field fails this check; a JSON null Id makes
                // Length throw, which the catch also turns into false.
                if (result.Id.Length == 0)
                {
                    return (false, new PersonInfo());
                }
                var info = new PersonInfo(result);
                return (true, info);
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return (false, new PersonInfo());
        }

        /// <summary>
        /// Creates a pet for the stored user; the birth date is sent as yyyy-MM-dd, e.g. 3 March
        /// 2021 becomes "2021-03-03". Failures go through DecideErrorAction before returning false.
        /// </summary>
        public async Task<bool> CreatePet(string name, string species, DateTime birthdate, string tag, string gender)
        {
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");

            try
            {
                var values = new Dictionary<string, string>()
                {
                    { "user", Preferences.Get("user", id) },
                    { "token", token },
                    { "name", name },
                    { "spec", species },
                    { "birth", birthdate.ToString("yyyy-MM-dd") },
                    { "tag", tag },
                    { "gender", gender }
                };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(url + "/v1/pet", content);
                if (!response.IsSuccessStatusCode)
                {
                    // The error body must be a JSON string literal; any other shape makes
                    // Deserialize throw, and the catch reports it and returns false.
                    var errorstr = JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync()) ?? "";
                    DecideErrorAction(errorstr);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Return (0,Info)=Infos fetched - (1,Info)=Exception - (2,Info)=Unauthorized
        /// </summary>
        /// <returns></returns>
        public async Task<(int result, TotalInfos infos)> GetTotalInformation()
        {
            // Result codes: 0 with parsed data on success, 2 only for 403 Forbidden, 1 for any
            // other non-success status or any exception.
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");

            try
            {
                var response = await client.GetAsync(url + "/v1/total?user=" + id + "&token=" + token);
                if (!response.IsSuccessStatusCode)
                {
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        // A 403 still returns 2 even when its message is not the token error, in
                        // which case DecideErrorAction does nothing.
                        var errorstr = JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync()) ?? "";
                        DecideErrorAction(errorstr);
                        return (2, new TotalInfos());
                    }
                    return (1, new TotalInfos());
                }
                var responseString = await response.Content.ReadAsStringAsync();
                // Animals and Invites stay null when the JSON omits them.
                var result = JsonSerializer.Deserialize<TotalInfos>(responseString) ?? new TotalInfos();
                return (0, result);
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return (1, new TotalInfos());
        }

        /// <summary>
        /// Returns the profile body unparsed as a raw string on success; on failure the body goes
        /// through DecideErrorAction and (false, "") is returned.
        /// </summary>
        public async Task<(bool success, string result)> GetProfile()
        {
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");

            try
            {
                var response = await client.GetAsync(url + "/v1/profile?user=" + id + "&token=" + token);
                if (response.IsSuccessStatusCode)
                {
                    return (true, await response.Content.ReadAsStringAsync());
                }
                var errorstr = JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync()) ?? "";
                DecideErrorAction(errorstr);
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return (false, "");
        }

        /// <summary>
        /// Sends an invitation to the given address; a non-success response is not passed to
        /// DecideErrorAction, so an expired token here just yields false.
        /// </summary>
        public async Task<bool> InviteUser(string email)
        {
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");

            try
            {
                var values = new Dictionary<string, string>()
                {
                    { "token" , token },
                    { "user", id },
                    { "mail", email }
                };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(url + "/v1/invite", content);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Declines the invite with the given id; like InviteUser, a failed response only returns
        /// false, without the login redirect.
        /// </summary>
        public async Task<bool> DeclineInvite(string inviteId)
        {
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");

            try
            {
                var values = new Dictionary<string, string>()
                {
                    { "token" , token },
                    { "user", id },
                    { "invite", inviteId }
                };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(url + "/v1/declineinvite", content);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Accepts the invite; unlike DeclineInvite, a failed response is checked for the token
        /// error and may send the user to the login page.
        /// </summary>
        public async Task<bool> AcceptInvite(string inviteId)
        {
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");

            try
            {
                var values = new Dictionary<string, string>()
                {
                    { "token" , token },
                    { "user", id },
                    { "invite", inviteId }
                };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(url + "/v1/acceptinvite", content);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                var errorstr = JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync()) ?? "";
                DecideErrorAction(errorstr);
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// returnPet is created up front so every exit returns a non-null Pet, though its Details
        /// is null until deserialization fills it.
        /// </summary>
        public async Task<(bool success, Pet petInfos)> GetPet(string petid)
        {
            var returnPet = new Pet();
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");

            try
            {
                var response = await client.GetAsync(url + $"/v1/pet?user={id}&token={token}&pet={petid}");
                if (!response.IsSuccessStatusCode)
                {
                    var errorstr = JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync()) ?? "";
                    DecideErrorAction(errorstr);
                    return (false, returnPet);
                }
                var responseString = await response.Content.ReadAsStringAsync();
                returnPet = JsonSerializer.Deserialize<Pet>(responseString) ?? new Pet();
                // If the JSON has no Details object, Details is null and this line throws; the
                // catch then returns false with the partly filled pet.
                if (returnPet.Details.Id == "")
                {
                    return (false, returnPet);
                }
                return (true, returnPet);
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return (false, returnPet);
        }

        /// <summary>
        /// Records a weight for a pet; the time is sent as "yyyy-MM-dd HH:mm", e.g. 3 March 2021
        /// 14:05 becomes "2021-03-03 14:05", dropping seconds.
        /// </summary>
        public async Task<bool> AddWeight(string petid, DateTime time, int weight)
        {
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");

            try
            {
                var values = new Dictionary<string, string>()
                {
                    { "token" , token },
                    { "user", id },
                    { "pet", petid },
                    { "time", time.ToString("yyyy-MM-dd HH:mm") },
                    { "weight", weight.ToString() },
                };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(url + "/v1/weight", content);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                var errorstr = JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync()) ?? "";
                DecideErrorAction(errorstr);
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Posts an error message with the stored user and token; the response is never inspected
        /// and any exception is swallowed, so a failed report is silently dropped and callers
        /// cannot await it.
        /// </summary>
        public async void SendError(string error)
        {
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");
            try
            {
                var values = new Dictionary<string, string>()
                {
                    {"token", token },
                    {"user", id },
                    {"error", error }
                };
                var content = new FormUrlEncodedContent(values);
                await client.PostAsync(url + "/v1/error", content);
            }
            catch { }
        }


        /// <summary>
        /// Loads a pet's weight entries; all=true sends count=all, otherwise count is sent with an
        /// empty value. The result is an array in every case, empty on any failure.
        /// </summary>
        public async Task<WeightConverted[]> GetWeight(string petid, bool all)
        {
            List<WeightConverted> weights = new();
            string token = Preferences.Get("token", "");
            string id = Preferences.Get("id", "");
            string count = all ? "all" : "";
            try
            {
                var response = await client.GetAsync(url + $"/v1/weight?user={id}&token={token}&pet={petid}&count={count}");
                if (!response.IsSuccessStatusCode)
                {
                    var errorstr = JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync()) ?? "";
                    DecideErrorAction(errorstr);
                    return weights.ToArray();
                }
                var responseString = await response.Content.ReadAsStringAsync();

                // Each JSON object must carry keys named exactly Id, Weight and Date to fill
                // WeightConverted.
                weights = JsonSerializer.Deserialize<List<WeightConverted>>(responseString) ?? new List<WeightConverted>();
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return weights.ToArray();

        }

        /// <summary>
        /// Deletes the stored account; only the status code matters, and the Preferences entries
        /// are left untouched here.
        /// </summary>
        public async Task<bool> DeleteAccount()
        {
            string id = Preferences.Get("id", "");
            string token = Preferences.Get("token", "");

            try
            {
                var response = await client.DeleteAsync(url + $"/v1/account?user={id}&token={token}");
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Deletes a pet and drives the UI itself instead of returning a result: on success it
        /// shows a "Pet deleted" toast and pops the current page. Being async void, callers cannot
        /// await or observe the outcome.
        /// </summary>
        public async void DeletePet(string petid)
        {
            string id = Preferences.Get("id", "");
            string token = Preferences.Get("token", "");

            try
            {
                var response = await client.DeleteAsync(url + $"/v1/pet?user={id}&token={token}&pet={petid}");
                if (response.IsSuccessStatusCode)
                {
                    // Without a current application or main page there is nothing to show or
                    // navigate, so the method exits after the server-side delete.
                    if (Application.Current == null || Application.Current.MainPage == null)
                    {
                        return;
                    }
                    await Toast.Make("Pet deleted").Show();
                    await Application.Current.MainPage.Navigation.PopAsync();
                    return;
                }
                var errorstr = JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync()) ?? "";
                DecideErrorAction(errorstr);
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
        }

        /// <summary>
        /// Deletes one weight entry by its numeric id; a failed response returns false without the
        /// token check.
        /// </summary>
        public async Task<bool> DeleteWeight(string petid, long petweightid)
        {
            string id = Preferences.Get("id", "");
            string token = Preferences.Get("token", "");

            try
            {
                var response = await client.DeleteAsync(url + $"/v1/weight?user={id}&token={token}&pet={petid}&weightid={petweightid}");
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                EndpointHandler handler = new();
                handler.SendError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Only the exact text "token/id wrong" triggers an action; every other string is ignored.
        /// The alert and page swap are posted to the main thread because UI calls must run there
        /// and this is reached after awaits.
        /// </summary>
        private async void DecideErrorAction(string str)
        {
            if (str == "token/id wrong")
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    if (Application.Current == null || Application.Current.MainPage == null)
                    {
                        return;
                    }
                    await Application.Current.MainPage.DisplayAlert("Error", "Token expired", "Ok");
                    // Replacing MainPage drops the current page stack and shows the login view, so
                    // the user must sign in again.
                    Application.Current.MainPage = new Views.Login();
                });
            }
        }
    }
}
