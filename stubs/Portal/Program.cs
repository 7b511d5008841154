// Stand-in for the portal web service that the WelriRex client (src/WelriRex/Requests) calls.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.FileProviders;

Portal.PortalServer.Create(args).Run();

namespace Portal
{
    /// <summary>
    /// Serves the paths of the WelriRex requests from data/portal.json and the files under data/files.
    /// Users, guests, tokens and vouchers live in memory, so each Create starts from the sample data.
    /// </summary>
    public static class PortalServer
    {
        // The key the app signs guest requests with (SessionController).
        private const string ApiKey = "YOUR_API_KEY";

        /// <summary>
        /// Builds the portal; args as for any ASP.NET Core app, e.g. "--urls http://127.0.0.1:5080".
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            // The client's model classes have PascalCase names, so they are kept as written.
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();

            string dataDir = Path.Combine(Path.GetDirectoryName(typeof(PortalServer).Assembly.Location), "data");
            string filesDir = Path.Combine(dataDir, "files");
            PortalData data = JsonSerializer.Deserialize<PortalData>(File.ReadAllText(Path.Combine(dataDir, "portal.json")));
            Dictionary<string, CustomerData> customers = data.Customers.ToDictionary(c => c.Id);
            var users = new ConcurrentDictionary<string, UserData>(data.Users.ToDictionary(u => u.Email), StringComparer.OrdinalIgnoreCase);
            var guests = new ConcurrentDictionary<string, DateTime>(data.Guests.ToDictionary(g => g.Id, g => g.Updated));
            var vouchers = new ConcurrentDictionary<string, long>(data.Vouchers.ToDictionary(v => v.Id, v => v.UserId));
            var tokens = new ConcurrentDictionary<string, UserData>();
            long lastUserId = data.Users.Max(u => u.Id);

            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(filesDir), RequestPath = "/files", ServeUnknownFileTypes = true });

            string Url(HttpRequest request, string path) => request.Scheme + "://" + request.Host + "/files/" + path;

            object Asset(HttpRequest request, string path) => path == null ? null
                : new { FileName = Path.GetFileName(path), FileExtension = Path.GetExtension(path), StorageUrl = Url(request, path) };

            IResult Showrooms(HttpRequest request, IEnumerable<ShowroomData> showrooms) => Results.Ok(new
            {
                Showrooms = showrooms.Select(s => new
                {
                    s.Id, s.CustomerId,
                    Customer = new { customers[s.CustomerId].CompanyName, customers[s.CustomerId].Location, CompanyLogo = Asset(request, customers[s.CustomerId].CompanyLogo) },
                    Thumb = Asset(request, s.Thumb), s.Name, s.Public, s.Premium, s.Updated
                })
            });

            IResult Exhibits(HttpRequest request, IEnumerable<ExhibitData> exhibits) => Results.Ok(new
            {
                Exhibits = exhibits.Select(e => new
                {
                    e.Id, e.ShowroomId, Thumb = Asset(request, e.Thumb),
                    // Every file of the model folder: .obj, .mtl, .json model info and the textures the MTL names.
                    ExhibitFiles = Directory.GetFiles(Path.Combine(filesDir, e.Model)).Select(Path.GetFileName).Order().Select(name => new
                    {
                        ExhibitId = e.Id, FileName = name, FileExtension = Path.GetExtension(name), StorageUrl = Url(request, e.Model + "/" + name)
                    }),
                    e.Name, e.Description, e.Price, e.Created
                })
            });

            IResult Guest(string guestId)
            {
                guests[guestId] = DateTime.UtcNow;
                return Results.Ok(new { Guest = new { Id = guestId, Updated = guests[guestId] } });
            }

            // The hash covers the query text after "?" up to and including "guest=ID" (GuestSession.AssembleUrl).
            bool GuestSigned(HttpRequest request)
            {
                string query = request.QueryString.Value ?? string.Empty;
                int hashAt = query.LastIndexOf("&hash=");
                string guestId = request.Query["guest"];
                if (hashAt < 1 || guestId == null || !guests.ContainsKey(guestId))
                {
                    return false;
                }
                string signed = query.Substring(1, hashAt - 1);
                return ("&" + signed).EndsWith("&guest=" + guestId) && query.Substring(hashAt + "&hash=".Length) == Hmac(signed);
            }

            string Token(HttpRequest request)
            {
                string header = request.Headers.Authorization.ToString();
                return header.StartsWith("Bearer ") ? header.Substring("Bearer ".Length) : string.Empty;
            }

            UserData SignedIn(HttpRequest request) => tokens.GetValueOrDefault(Token(request));

            string Issue(UserData user)
            {
                string token = RandomNumberGenerator.GetHexString(32, true);
                tokens[token] = user;
                return token;
            }

            object Signing(UserData user) => new { UserId = user.Id, UserName = user.Email, BearerToken = Issue(user), RefreshToken = RandomNumberGenerator.GetHexString(32, true) };

            IResult GuestRefused() => Error(401, "Unauthorized", "Missing or wrong guest signature");
            IResult UserRefused() => Error(401, "Unauthorized", "Not signed in");
            IResult RealmNotFound() => Error(404, "NotFound", "Realm not found");

            // Guests: create and update go out unsigned, the reads carry guest and hash.
            app.MapPost("/guest-api/realms/{realmId}/guests", (string realmId) =>
                data.Realms.Contains(realmId) ? Guest(Guid.NewGuid().ToString("N")) : RealmNotFound());

            app.MapPut("/guest-api/guests/{guestId}", (string guestId) =>
                guests.ContainsKey(guestId) ? Guest(guestId) : Error(404, "NotFound", "Guest not found"));

            app.MapGet("/guest-api/realms/{realmId}/showrooms/_premium", (HttpRequest request, string realmId) =>
                !GuestSigned(request) ? GuestRefused()
                : !data.Realms.Contains(realmId) ? RealmNotFound()
                : Showrooms(request, data.Showrooms.Where(s => s.Premium && customers[s.CustomerId].Realm == realmId)));

            app.MapGet("/guest-api/customers/{customerId}/showrooms/_public", (HttpRequest request, string customerId) =>
                !GuestSigned(request) ? GuestRefused()
                : !customers.ContainsKey(customerId) ? Error(404, "NotFound", "Customer not found")
                : Showrooms(request, data.Showrooms.Where(s => s.Public && s.CustomerId == customerId)));

            app.MapGet("/guest-api/showrooms/{showroomId}/exhibits", (HttpRequest request, long showroomId) =>
                !GuestSigned(request) ? GuestRefused()
                : !data.Showrooms.Any(s => s.Id == showroomId) ? Error(404, "NotFound", "Showroom not found")
                : Exhibits(request, data.Exhibits.Where(e => e.ShowroomId == showroomId)));

            // Users: sign-up, sign-in and password reset need no token; the rest a bearer token.
            app.MapPost("/api/realms/{realmId}/sign-ups", (string realmId, SignUpBody body) =>
            {
                if (!data.Realms.Contains(realmId))
                {
                    return RealmNotFound();
                }
                if (string.IsNullOrEmpty(body.Email) || string.IsNullOrEmpty(body.Password))
                {
                    return Error(400, "NotEmpty", "Email and Password must not be empty", string.IsNullOrEmpty(body.Email) ? "Email" : "Password");
                }
                if (users.ContainsKey(body.Email))
                {
                    return Error(409, "AlreadyExists", "Email is already registered", "Email");
                }
                UserData user = new(Interlocked.Increment(ref lastUserId), body.Email, body.Password, body.FirstName, body.LastName, new List<long>());
                users[body.Email] = user;
                return Results.Ok(Signing(user));
            });

            app.MapPost("/api/realms/{realmId}/sign-ins", (string realmId, SignInBody body) =>
                !data.Realms.Contains(realmId) ? RealmNotFound()
                : body.Email != null && users.TryGetValue(body.Email, out UserData user) && user.Password == body.Password ? Results.Ok(Signing(user))
                : Error(401, "Unauthorized", "Invalid email or password"));

            app.MapPost("/api/realms/{realmId}/password-resets", (string realmId, PasswordResetBody body) =>
                !data.Realms.Contains(realmId) ? RealmNotFound()
                : body.Email != null && users.ContainsKey(body.Email) ? Results.Ok()
                : Error(404, "NotFound", "No user with this email", "Email"));

            app.MapGet("/api/users/_self", (HttpRequest request) =>
                SignedIn(request) is UserData user
                    ? Results.Ok(new { User = new { user.Id, UserName = user.Email, PrimaryEmail = user.Email, user.FirstName, user.LastName } })
                    : UserRefused());

            app.MapGet("/api/users/_self/showrooms", (HttpRequest request) =>
                SignedIn(request) is UserData user ? Showrooms(request, data.Showrooms.Where(s => user.SharedShowrooms.Contains(s.Id))) : UserRefused());

            app.MapGet("/auth/logout", (HttpRequest request) =>
                tokens.TryRemove(Token(request), out _) ? Results.Ok() : UserRefused());

            // Consuming a token-transfer voucher removes it and gives a new bearer token of its user as Payload.
            app.MapDelete("/api/vouchers/_token-transfer/{voucherId}", (string voucherId) =>
                vouchers.TryRemove(voucherId, out long userId)
                    ? Results.Ok(new { Voucher = new { Payload = Issue(users.Values.First(u => u.Id == userId)) } })
                    : Error(404, "NotFound", "Voucher not found"));

            return app;
        }

        private static string Hmac(string message)
        {
            return Convert.ToHexStringLower(HMACSHA256.HashData(Encoding.ASCII.GetBytes(ApiKey), Encoding.ASCII.GetBytes(message)));
        }

        // The body the client reads into WelriRex.Result: {"responseStatus": {ErrorCode, Message, Errors}}.
        private static IResult Error(int status, string code, string message, string field = null)
        {
            object[] errors = field == null ? [] : [new { ErrorCode = code, Message = message, FieldName = field }];
            return Results.Json(new { responseStatus = new { ErrorCode = code, Message = message, Errors = errors } }, statusCode: status);
        }
    }

    internal record PortalData(List<string> Realms, List<CustomerData> Customers, List<ShowroomData> Showrooms, List<ExhibitData> Exhibits,
        List<UserData> Users, List<GuestData> Guests, List<VoucherData> Vouchers);
    internal record CustomerData(string Id, string Realm, string CompanyName, string Location, string CompanyLogo);
    internal record ShowroomData(long Id, string CustomerId, string Name, bool Public, bool Premium, string Thumb, DateTime Updated);
    internal record ExhibitData(long Id, long ShowroomId, string Name, string Price, string Description, string Thumb, string Model, DateTime Created);
    internal record UserData(long Id, string Email, string Password, string FirstName, string LastName, List<long> SharedShowrooms);
    internal record GuestData(string Id, DateTime Updated);
    internal record VoucherData(string Id, long UserId);
    internal record SignUpBody(string FirstName, string LastName, string Email, string Password);
    internal record SignInBody(string Email, string Password);
    internal record PasswordResetBody(string Email);
}
