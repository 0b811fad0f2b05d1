// Stand-in for the co-operative's API server, which is not part of this repository. It hosts the
// client, signs users in with a JWT, and answers the routes the client's managers call, each answer
// computed from the seed data in seed.json (read into memory at start; posts change that copy). It
// also stands in for the outside services the API server uses: the SMS gateway (the SMS is printed
// on the console), the bank-account validation service and the core banking system's day close.
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using SelviNex.Server.Api;
using SelviNex.Server.Data;
using SelviNex.Shared.Constants.Application;
using System.Text;

var builder = WebApplication.CreateBuilder(args);
// Serves the client's files from the build output in every environment, as `dotnet run` starts it.
builder.WebHost.UseStaticWebAssets();
var signingKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(builder.Configuration["Jwt:Key"]));

builder.Services.AddSingleton(signingKey);
builder.Services.AddSingleton(_ => Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"), DateTime.Today));
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    options.MapInboundClaims = false;
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = false,
        ValidateAudience = false,
        IssuerSigningKey = signingKey,
    };
});
builder.Services.AddAuthorization();
builder.Services.AddSignalR();

var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();

var api = app.MapGroup("api");
IdentityApi.Map(api);
var secured = api.MapGroup("").RequireAuthorization();
IdentityApi.MapSecured(secured);
SharedApi.Map(secured);
LoanAccountsApi.Map(secured);
SavingAccountsApi.Map(secured);
InstallmentsApi.Map(secured);
RecoverySlipsApi.Map(secured);
LoanPaymentRequestsApi.Map(secured);
ManualActivationApi.Map(secured);
MemberBankSetupApi.Map(secured);
OtpApi.Map(api);

app.MapHub<SignalRHub>(ApplicationConstants.SignalR.HubUrl);
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program
{
}
