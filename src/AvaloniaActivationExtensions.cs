/*
 * Lets an application register at most one activation handler, and defines the IActivationHandler
 * that answers activation requests. Registration stores a callback singleton that resolves
 * THandler from whatever provider it receives. AvaloniaActivationHandler waits for readiness,
 * activates the main window, then passes that callback to InvokeOnMainWindowAsync.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using Ixvidor.Ipc;

namespace Ixvidor.Avalonia.Ipc;

public static class AvaloniaActivationExtensions
{
    public static IServiceCollection AddActivationHandler<
        [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] THandler>(
        this IServiceCollection services)
        where THandler : class, IActivationHandler
    {
        ArgumentNullException.ThrowIfNull(services);

        // The check looks for the callback descriptor rather than for THandler, so a second call
        // throws even when it names a different handler type.
        if (services.Any(descriptor => descriptor.ServiceType == typeof(AvaloniaActivationCallback)))
            throw new InvalidOperationException("Register at most one Avalonia activation handler.");

        services.AddScoped<THandler>();
        services.AddSingleton(new AvaloniaActivationCallback((provider, request, cancellationToken) =>
        {
            // THandler is resolved on each call from the provider the callback receives; it is not
            // captured at registration.
            return provider.GetRequiredService<THandler>().HandleAsync(request, cancellationToken);
        }));
        return services;
    }

    internal sealed record class AvaloniaActivationCallback(
        Func<IServiceProvider, ActivationRequest, CancellationToken, ValueTask> HandleAsync);

    internal sealed class AvaloniaActivationHandler(
        IDesktopActivation desktop,
        AvaloniaActivationCallback? callback)
        : IActivationHandler
    {
        public async ValueTask HandleAsync(ActivationRequest request, CancellationToken cancellationToken = default)
        {
            // Readiness is awaited before the window is activated, and the callback runs only
            // after both steps have completed.
            await desktop.WaitForReadyAsync(cancellationToken).ConfigureAwait(false);
            await desktop.ActivateMainWindowAsync(cancellationToken).ConfigureAwait(false);

            // This is null when AddActivationHandler was never called, and then only the main
            // window is activated.
            if (callback is not null)
            {
                await desktop.InvokeOnMainWindowAsync(
                        services => callback.HandleAsync(services, request, cancellationToken), cancellationToken)
                    .ConfigureAwait(false);
            }
        }
    }
}
