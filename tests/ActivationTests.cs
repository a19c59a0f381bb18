// Tests of the registration rules and of a request sent before Avalonia starts.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Ixvidor.Core;
using Ixvidor.Ipc;
using Xunit;

namespace Ixvidor.Avalonia.Ipc.Tests;

public sealed class ActivationTests
{
    [Fact]
    public void RegistrationRefusesASecondHandlerAndKeepsAnExistingOne()
    {
        var services = new ServiceCollection().AddActivationHandler<RecordingHandler>();
        Assert.Throws<InvalidOperationException>(() => services.AddActivationHandler<OtherHandler>());

        // The module must keep an IActivationHandler already registered, resolving the same
        // instance.
        var existing = new OtherHandler();
        Assert.Same(existing, new ServiceCollection().AddSingleton<IActivationHandler>(existing)
            .AddModule<AvaloniaIpcModule>().BuildServiceProvider().GetRequiredService<IActivationHandler>());
    }

    [Fact]
    public async Task RequestSentBeforeStartRunsTheHandlerOnTheUIThreadOnceTheWindowIsShown()
    {
        var handled = new ServiceCollection().AddActivationHandler<RecordingHandler>().AddModule<AvaloniaIpcModule>()
            .BuildServiceProvider().GetRequiredService<IActivationHandler>()
            .HandleAsync(new ActivationRequest(["one", "two"])).AsTask();
        // No window exists yet, so after 300 ms the handling must still be pending.
        await Task.Delay(300);
        Assert.False(handled.IsCompleted);

        Window? window = null;
        // Task.Run because starting the lifetime blocks on the app's run loop; ShowActivated is
        // false so showing the window does not activate it, and the IsActive check below tests
        // that something else did.
        _ = Task.Run(() => AppBuilder.Configure<Application>().UseHeadless(new()).StartWithClassicDesktopLifetime([],
            lifetime => lifetime.Startup += (_, _) => lifetime.MainWindow = window = new() { ShowActivated = false }));
        await handled.WaitAsync(TimeSpan.FromSeconds(30));
        // "one two" comes from the joined arguments and "True" from CheckAccess, showing the
        // handler ran on the UI thread.
        Assert.Equal("one twoTrue", RecordingHandler.Seen);
        // The window is read through the dispatcher because Avalonia objects must be accessed on
        // the UI thread.
        Assert.True(await Dispatcher.UIThread.InvokeAsync(() => window!.IsActive));
    }

    private class RecordingHandler : IActivationHandler
    {
        /// <summary>
        /// Static, so the test can read what the container's instance recorded.
        /// </summary>
        public static string? Seen;

        public ValueTask HandleAsync(ActivationRequest request, CancellationToken cancellationToken = default)
        {
            Seen = string.Join(' ', request.Arguments) + Dispatcher.UIThread.CheckAccess();
            return default;
        }
    }

    /// <summary>
    /// A distinct type to register as the refused second handler.
    /// </summary>
    private sealed class OtherHandler : RecordingHandler;
}
