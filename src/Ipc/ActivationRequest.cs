// Activation requests, their handler and the desktop they wait for.
using Ixvidor.Core;

namespace Ixvidor.Ipc;

public sealed record class ActivationRequest(IReadOnlyList<string> Arguments);

public interface IActivationHandler
{
    ValueTask HandleAsync(ActivationRequest request, CancellationToken cancellationToken = default);
}

/// <summary>
/// The desktop UI that activation waits for, brings forward and runs work on;
/// AvaloniaDesktopActivation implements it for Avalonia.
/// </summary>
public interface IDesktopActivation
{
    Task WaitForReadyAsync(CancellationToken cancellationToken);
    Task ActivateMainWindowAsync(CancellationToken cancellationToken);
    Task InvokeOnMainWindowAsync(Func<IServiceProvider, ValueTask> action, CancellationToken cancellationToken);
}

/// <summary>
/// Overrides neither hook, so it names no modules and registers no services.
/// </summary>
public sealed class IpcModule : IxvidorModule;
