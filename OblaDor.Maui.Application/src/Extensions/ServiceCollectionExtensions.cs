/*
 * Registers the application layer's services with the dependency injection container, and returns
 * the same collection so that further registrations can be chained.
 */
using OblaDor.Maui.Application.Interfaces;
using OblaDor.Maui.Application.Services;
using Microsoft.Extensions.DependencyInjection;

namespace OblaDor.Maui.Application.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddApplicationServices(this IServiceCollection services)
        {
            // Transient lifetime: each resolution of IMarketPlanService creates a new
            // MarketPlanService.
            services.AddTransient<IMarketPlanService, MarketPlanService>();
            return services;
        }
    }
}
