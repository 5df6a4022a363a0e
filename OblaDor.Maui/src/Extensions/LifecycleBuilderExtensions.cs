#if ANDROID
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Maui;
using Microsoft.Maui.LifecycleEvents;

namespace OblaDor.Maui.Extensions
{
    public static class LifecycleBuilderExtensions
    {
        /// <summary>
        /// Registers an Android OnCreate hook that resolves the agent and its bound options, then
        /// hands both to the callback.
        /// </summary>
        public static ILifecycleBuilder OnStartingLogAgent<TLogAgent, TOptions>(this ILifecycleBuilder builder, Action<TLogAgent, TOptions> onConfigureLogAgent)
            where TOptions : class => builder.AddAndroid(android => android
                .OnCreate((activity, _) =>
                {
                    // GetRequiredService throws if the agent is not registered, so it must be
                    // added to the container before the activity is created.
                    var logAgent = (TLogAgent)IPlatformApplication.Current!.Services.GetRequiredService(typeof(TLogAgent));
                    // IOptions<TOptions>.Value gives the configured options instance.
                    var options = IPlatformApplication.Current!.Services.GetRequiredService<IOptions<TOptions>>();

                    onConfigureLogAgent.Invoke(logAgent, options.Value);
                }));

        /// <summary>
        /// Same hook without options; the agent is configured by the callback alone.
        /// </summary>
        public static ILifecycleBuilder OnStartingNavigationLogging<TLogAgent>(this ILifecycleBuilder builder, Action<TLogAgent> configure) => builder.AddAndroid(android => android
            .OnCreate((activity, _) =>
            {
                var logAgent = (TLogAgent)IPlatformApplication.Current!.Services.GetRequiredService(typeof(TLogAgent));

                configure.Invoke(logAgent);
            }));
    }
}
#endif
