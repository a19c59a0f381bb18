// Tests of the registration rules and of answering an activation request.
using Microsoft.Extensions.DependencyInjection;
using Ixvidor.Avalonia.Ipc;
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

        var existing = new OtherHandler();
        var provider = new ServiceCollection().AddSingleton<IActivationHandler>(existing)
            .AddModule<AvaloniaIpcModule>().BuildServiceProvider();
        Assert.Same(existing, provider.GetRequiredService<IActivationHandler>());
    }

    private sealed class RecordingHandler : IActivationHandler
    {
        public ValueTask HandleAsync(ActivationRequest request, CancellationToken cancellationToken = default) => default;
    }

    private sealed class OtherHandler : IActivationHandler
    {
        public ValueTask HandleAsync(ActivationRequest request, CancellationToken cancellationToken = default) => default;
    }
}
