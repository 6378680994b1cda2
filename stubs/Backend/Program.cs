// Stand-in for the site's gRPC backend, served as gRPC-Web over TLS, and for BoardGameGeek's
// collection export behind the CORS proxy. Its data lives in memory, loaded from seed.json.
using System.Text.Json;
using StubBackend;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddGrpc();
var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
store.AccessTokenLifetime = builder.Configuration.GetValue("AccessTokenLifetime", store.AccessTokenLifetime);
builder.Services.AddSingleton(store);
builder.Services.AddCors(o => o.AddDefaultPolicy(p => p
    .AllowAnyOrigin()
    .AllowAnyHeader()
    .AllowAnyMethod()
    .WithExposedHeaders("Grpc-Status", "Grpc-Message", "Grpc-Encoding", "Grpc-Accept-Encoding")));

var app = builder.Build();
app.UseGrpcWeb(new GrpcWebOptions { DefaultEnabled = true });
app.UseCors();

app.MapGrpcService<IdentityService>();
app.MapGrpcService<UserAccountAccessorService>();
app.MapGrpcService<UserAccountMutatorService>();
app.MapGrpcService<FriendMutatorService>();
app.MapGrpcService<UserAccessorService>();
app.MapGrpcService<PublicUserProfileAccessorService>();
app.MapGrpcService<GameMetaAccessorService>();
app.MapGrpcService<GameInstanceAccessorService>();
app.MapGrpcService<CollectionAccessorService>();
app.MapGrpcService<TagAccessorService>();
app.MapGrpcService<GroupAccessorService>();
app.MapGrpcService<GroupMutatorService>();
app.MapGrpcService<CollectionMutatorService>();
// The identity that the site's sign-in page would store under "ixvovel-auth", as JSON.
app.MapGet("/signin", (string username, string password, Store store) =>
    Results.Text(JsonSerializer.Serialize(IdentityService.SignIn(store, username, Store.Hash(password)).Identity), "application/json"));
app.MapGet("/corsproxy/", (HttpContext context, Store store) => BggExport.Answer(context.Request.QueryString.Value ?? "", store));

app.Run();
