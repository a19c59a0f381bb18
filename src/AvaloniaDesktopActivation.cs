// The IDesktopActivation of an Avalonia app: the main window of its classic desktop lifetime.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Ixvidor.Ipc;

namespace Ixvidor.Avalonia.Ipc;

internal sealed class AvaloniaDesktopActivation(IServiceProvider services) : IDesktopActivation
{
    /// <summary>
    /// Null until an application with a classic desktop lifetime has set its main window.
    /// </summary>
    private static Window? MainWindow =>
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

    public async Task WaitForReadyAsync(CancellationToken cancellationToken)
    {
        // Polls every 50 ms, reading visibility on the UI thread; the null check keeps the
        // dispatcher out until an application exists, and only the delay observes the token.
        while (Application.Current is null || !await Dispatcher.UIThread.InvokeAsync(() => MainWindow?.IsVisible == true))
            await Task.Delay(50, cancellationToken).ConfigureAwait(false);
    }

    public Task ActivateMainWindowAsync(CancellationToken cancellationToken) =>
        Dispatcher.UIThread.InvokeAsync(() => MainWindow?.Activate()).GetTask();

    public Task InvokeOnMainWindowAsync(Func<IServiceProvider, ValueTask> action, CancellationToken cancellationToken) =>
        Dispatcher.UIThread.InvokeAsync(async () =>
        {
            // Each action gets its own scope, disposed once the action's task completes on the UI
            // thread.
            await using var scope = services.CreateAsyncScope();
            await action(scope.ServiceProvider);
        });
}
