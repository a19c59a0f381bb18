// Modules, each configured once and after the modules it names.
using Microsoft.Extensions.DependencyInjection;

namespace Ixvidor.Core;

public abstract class IxvidorModule
{
    public virtual void ConfigureModule(ModuleBuilder builder) { }
    public virtual void ConfigureServices(ModuleContext context) { }
}

public sealed record class ModuleContext(IServiceCollection Services);

public sealed class ModuleBuilder
{
    /// <summary>
    /// Types are marked before their ConfigureModule runs, so a repeated or cyclic name returns at
    /// once.
    /// </summary>
    private readonly HashSet<Type> added = [];
    internal List<IxvidorModule> Modules { get; } = [];

    public ModuleBuilder AddModule<TModule>() where TModule : IxvidorModule, new()
    {
        if (added.Add(typeof(TModule)))
        {
            var module = new TModule();
            module.ConfigureModule(this);
            // Added after its dependencies: if A names B and C and B names C, the list ends up C,
            // B, A.
            Modules.Add(module);
        }
        return this;
    }
}

public static class ModuleServiceCollectionExtensions
{
    /// <summary>
    /// Each call uses a fresh builder, so deduplication holds within one call only; adding the same
    /// module in two calls configures it twice.
    /// </summary>
    public static IServiceCollection AddModule<TModule>(this IServiceCollection services)
        where TModule : IxvidorModule, new()
    {
        var context = new ModuleContext(services);
        foreach (var module in new ModuleBuilder().AddModule<TModule>().Modules)
            module.ConfigureServices(context);
        return services;
    }
}
