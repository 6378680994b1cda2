/*
 * Starts the Blazor WebAssembly client by registering the root components and filling the
 * container through AddServices. It then awaits the app-state lifecycle handler and only
 * afterwards runs the host. AddServices wires up authentication, gRPC clients over one
 * authenticated channel, data stores, app states and browser helpers. Several registrations
 * forward one scoped object under more than one service type, so the authenticator and each app
 * state are single shared instances whatever type is injected.
 */
using Blazored.LocalStorage;
using Grpc.Core;
using Kallax.Shared;
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using QuaroZo.Auth;
using QuaroZo.Client;
using QuaroZo.Client.AppServices;
using QuaroZo.Client.AppServices.Search;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.Auth;
using QuaroZo.Client.DataStores;
using QuaroZo.Client.ExceptionHandling;
using QuaroZo.Client.Pages.Collections.Services;
using QuaroZo.Client.Utils;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
// Routes renders into the element with id app, and HeadOutlet goes after the existing head
// content.
builder.RootComponents.Add<Routes>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");
Program.AddServices(builder.Services, builder.Configuration);

var host = builder.Build();
// This is awaited before RunAsync, so the handler's work ends before any component renders.
await host.Services.GetRequiredService<AppStateLifecycleHandler>().Initialize();
await host.RunAsync();

public partial class Program
{
    /// <summary>
    /// Everything the pages and services inject. "BackendAddress" is the gRPC-Web server;
    /// "GeekSyncProxy", when set, replaces the proxy that BoardGameGeek exports are fetched through.
    /// </summary>
    public static void AddServices(IServiceCollection services, IConfiguration configuration)
    {
        // The '!' only silences the nullable warning, so BackendAddress must be present in
        // configuration.
        var backend = configuration["BackendAddress"]!;
        // PROXY_API is a static field, so the value holds for every GeekSync instance; without the
        // key, the value already in the field stays.
        GeekSync.PROXY_API = configuration["GeekSyncProxy"] ?? GeekSync.PROXY_API;

        services.AddMudServices();
        services.AddBlazoredLocalStorage();
        services.AddAuthorizationCore();
        services.AddCascadingAuthenticationState();

        services.AddScoped<AppClientAuthenticator>();
        // These three factories return the one scoped AppClientAuthenticator, so authentication
        // state, sign-in and token lookup share its state; mapping each interface straight to the
        // type would create separate instances.
        services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<AppClientAuthenticator>());
        services.AddScoped<IAuthService>(sp => sp.GetRequiredService<AppClientAuthenticator>());
        services.AddScoped<IAccessTokenProvider>(sp => sp.GetRequiredService<AppClientAuthenticator>());

        // Signing in goes out anonymous; every other client sends the access token.
        services.AddKeyedScoped("anon", (_, _) => new IdentityAuthenticator.IdentityAuthenticatorClient(GrpcChannelProvider.CreateAnonChannel(backend)));
        services.AddScoped<GrpcChannelProvider>();
        // The generated clients below take a ChannelBase in their constructor, so each is built on
        // this authenticated channel; the "anon" client has its own factory and channel.
        services.AddScoped<ChannelBase>(sp => sp.GetRequiredService<GrpcChannelProvider>().CreateAuthenticatedChannel(backend));
        services.AddScoped<GameMetaAccessor.GameMetaAccessorClient>();
        services.AddScoped<GameInstanceAccessor.GameInstanceAccessorClient>();
        services.AddScoped<CollectionAccessor.CollectionAccessorClient>();
        services.AddScoped<TagAccessor.TagAccessorClient>();
        services.AddScoped<UserAccessor.UserAccessorClient>();
        services.AddScoped<PublicUserProfileAccessor.PublicUserProfileAccessorClient>();
        services.AddScoped<UserAccountAccessor.UserAccountAccessorClient>();
        services.AddScoped<UserAccountMutator.UserAccountMutatorClient>();
        services.AddScoped<FriendMutator.FriendMutatorClient>();
        services.AddScoped<GroupAccessor.GroupAccessorClient>();
        services.AddScoped<GroupMutator.GroupMutatorClient>();
        services.AddScoped<Kallax.Shared.CollectionMutator.CollectionMutator.CollectionMutatorClient>();

        // The proxy stores are reachable only by the key "proxy"; a plain IDataStore<T> resolves
        // to CachedDataStore<T> through the open generic registration below.
        services.AddKeyedScoped<IDataStore<GameMeta>, ProxyGameMetaStore>("proxy");
        services.AddKeyedScoped<IDataStore<GameInstance>, ProxyGameInstanceStore>("proxy");
        services.AddKeyedScoped<IDataStore<Collection>, ProxyCollectionStore>("proxy");
        services.AddKeyedScoped<IDataStore<Tag>, ProxyTagStore>("proxy");
        services.AddKeyedScoped<IDataStore<User>, ProxyUserStore>("proxy");
        services.AddKeyedScoped<IDataStore<PublicUserProfile>, ProxyPublicProfileStore>("proxy");
        services.AddScoped(typeof(IDataStore<>), typeof(CachedDataStore<>));
        // This gives one MemoryCache per value type, and in Blazor WebAssembly a scope lasts as
        // long as the app, so these caches live for the app's lifetime.
        services.AddScoped(typeof(ILocalCache<>), typeof(MemoryCache<>));
        services.AddScoped<IGameEntityStore, GameEntityStore>();

        // The lifecycle handler informs the app states in this order; the account state sets
        // IsAuthenticated for the others, so it comes first.
        services.AddScoped<AccountAppState>();
        // Forwarding makes AccountAppState the same object as IAccountAppState and as the first
        // AppState entry, since AppState entries resolve in registration order.
        services.AddScoped<IAccountAppState>(sp => sp.GetRequiredService<AccountAppState>());
        services.AddScoped<AppState>(sp => sp.GetRequiredService<AccountAppState>());
        AddAppState<IFriendsAppState, FriendsAppState>(services);
        AddAppState<ICollectionAppState, CollectionAppState>(services);
        AddAppState<ICollectionGroupAppState, CollectionGroupAppState>(services);
        services.AddScoped<AppStateLifecycleHandler>();

        services.AddScoped<IUserOperations, UserOperations>();
        services.AddScoped<ISearchHandler, SearchHandler>();
        services.AddScoped<GeekSync>();

        services.AddScoped<ICookieUtil, ClientCookieUtil>();
        services.AddScoped<IClipboardUtil, ClientClipboardUtil>();
        services.AddScoped<IFullscreenUtil, ClientFullscreenUtil>();
        services.AddScoped<ISaveFileUtil, ClientSaveFileUtil>();
        services.AddScoped<IScrollUtil, ClientScrollUtil>();

        services.AddSingleton<ProtoLogger>();
        // Added as an extra ILoggerProvider, so loggers created through the host's logging factory
        // also use this provider.
        services.AddSingleton<ILoggerProvider, ProtoLoggerProvider>();
    }

    /// <summary>
    /// Registers TState once and forwards TInterface and AppState to that instance; each call
    /// appends one more AppState, so the calls must stay in the order the states are to be
    /// informed.
    /// </summary>
    private static void AddAppState<TInterface, TState>(IServiceCollection services)
        where TInterface : class
        where TState : AppState, TInterface
    {
        services.AddScoped<TState>();
        services.AddScoped<TInterface>(sp => sp.GetRequiredService<TState>());
        services.AddScoped<AppState>(sp => sp.GetRequiredService<TState>());
    }
}
