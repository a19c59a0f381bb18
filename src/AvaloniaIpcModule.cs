/*
 * Adds the IPC module and registers the Avalonia activation handler as the IActivationHandler
 * service.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Ixvidor.Core;
using Ixvidor.Ipc;

namespace Ixvidor.Avalonia.Ipc;

public sealed class AvaloniaIpcModule : IxvidorModule
{
    public override void ConfigureModule(ModuleBuilder builder)
    {
        builder.AddModule<IpcModule>();
    }

    public override void ConfigureServices(ModuleContext context)
    {
        context.Services.TryAddSingleton<IDesktopActivation, AvaloniaDesktopActivation>();
        // TryAdd keeps any IActivationHandler that is already registered. GetService makes the
        // callback optional and resolves it once, when this singleton is built.
        context.Services.TryAddSingleton<IActivationHandler>(services =>
            new AvaloniaActivationExtensions.AvaloniaActivationHandler(
                services.GetRequiredService<IDesktopActivation>(),
                services.GetService<AvaloniaActivationExtensions.AvaloniaActivationCallback>()));
    }
}
