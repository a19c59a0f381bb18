// Sends itself an activation request before Avalonia starts; the handler shows it.
#:package Avalonia.Desktop@11.3.23
#:project ../src/Ixvidor.Avalonia.Ipc.csproj
using Avalonia;
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using Ixvidor.Avalonia.Ipc;
using Ixvidor.Core;
using Ixvidor.Ipc;

var services = new ServiceCollection().AddSingleton<Window>().AddActivationHandler<ShowArguments>()
    .AddModule<AvaloniaIpcModule>().BuildServiceProvider();
// Discarded, since Avalonia has not started yet; the tests expect such a task to stay pending
// until the main window is shown.
_ = services.GetRequiredService<IActivationHandler>().HandleAsync(new ActivationRequest(args));
AppBuilder.Configure<Application>().UsePlatformDetect().StartWithClassicDesktopLifetime(args,
    lifetime => lifetime.Startup += (_, _) => lifetime.MainWindow = services.GetRequiredService<Window>());

internal sealed class ShowArguments(Window window) : IActivationHandler
{
    public ValueTask HandleAsync(ActivationRequest request, CancellationToken cancellationToken = default)
    {
        // The assignment's value is printed, so the console and the title show the same joined
        // arguments.
        Console.WriteLine(window.Title = string.Join(' ', request.Arguments));
        return default;
    }
}
