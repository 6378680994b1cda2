/*
 * Builds gRPC-Web channels (text mode) over HttpClient with TLS transport credentials. The
 * anonymous channel sends no token. The authenticated channel adds call credentials that ask
 * IAccessTokenProvider for a bearer token before each call. Both channels use the default retry
 * policy unless the caller passes a method config.
 */
using System.Net;
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Configuration;
using Grpc.Net.Client.Web;
using static QuaroZo.Auth.IdentityAuthenticator;    

namespace QuaroZo.Client.Auth;

public class GrpcChannelProvider
{
    private IAccessTokenProvider tokenProvider;

    public GrpcChannelProvider(IAccessTokenProvider provider)
    {
        tokenProvider = provider;
    }
    
    /// <summary>
    /// Static because it needs no token provider; channels built here never carry an Authorization
    /// header.
    /// </summary>
    public static GrpcChannel CreateAnonChannel(string address, MethodConfig? methodConfig = null)
    {
        var handler = new GrpcWebHandler(GrpcWebMode.GrpcWebText, new HttpClientHandler());
        var client = new HttpClient(handler);
        
        var options = new GrpcChannelOptions()
        {
            HttpClient = client,
            Credentials = ChannelCredentials.SecureSsl,
            ServiceConfig = new ServiceConfig()
            {
                MethodConfigs = { methodConfig ?? DefaultMethodConfig }
            }
        };

        return GrpcChannel.ForAddress(address, options);
    }

    public GrpcChannel CreateAuthenticatedChannel(string address, MethodConfig? methodConfig = null)
    {
        var handler = new GrpcWebHandler(GrpcWebMode.GrpcWebText, new HttpClientHandler());
        var client = new HttpClient(handler);
        // The interceptor is combined with SSL credentials so the token is attached to calls on
        // this channel.
        var callCreds = CallCredentials.FromInterceptor(AccessTokenInterceptor);
        var transportCreds = ChannelCredentials.Create(ChannelCredentials.SecureSsl, callCreds);

        var options = new GrpcChannelOptions
        {
            HttpClient = client,
            Credentials = transportCreds,
            ServiceConfig = new ServiceConfig
            {
                MethodConfigs = { methodConfig ?? DefaultMethodConfig }
            }
        };

        return GrpcChannel.ForAddress(address, options);
    }
    
    private async Task AccessTokenInterceptor(AuthInterceptorContext context, Metadata headers)
    {
        // Can trigger a refresh call to the identity server when the cached token has expired.
        var token = await tokenProvider.GetAccessTokenSilently();
        if (token != null)
        {
            // With no token, the call goes out without an Authorization header instead of failing
            // here.
            headers.Add("Authorization", "Bearer " + token.Value);
        }
    }
    
    /// <summary>
    /// An expression-bodied property, so each access builds a new config. It allows at most 3
    /// attempts in total. The backoff cap grows from 1 s by a factor of 1.5, up to 5 s. Only
    /// Unavailable and Unauthenticated responses are retried.
    /// </summary>
    private static MethodConfig DefaultMethodConfig => new()
    {
        Names = { MethodName.Default },
        RetryPolicy = new RetryPolicy()
        {
            MaxAttempts = 3,
            InitialBackoff = TimeSpan.FromSeconds(1),
            MaxBackoff = TimeSpan.FromSeconds(5),
            BackoffMultiplier = 1.5,
            RetryableStatusCodes = { StatusCode.Unavailable, StatusCode.Unauthenticated }
        }
    };
}
