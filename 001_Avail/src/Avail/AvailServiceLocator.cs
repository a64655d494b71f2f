using CommonServiceLocator;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace Avail
{
    /// <summary>
	/// Service locator backed by the dependency injection service provider.
	/// </summary>
	internal class AvailServiceLocator : IServiceLocator
    {
        /// <summary>
        /// The service provider.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Every lookup below goes straight to this provider, so only what is registered there can
        /// be returned.
        /// </summary>
        public AvailServiceLocator(IServiceProvider provider)
        {
            _serviceProvider = provider;
        }


        /// <summary>
        /// Gets all instances of the given service type.
        /// </summary>
        /// <param name="serviceType">Type of service.</param>
        /// <returns>
        /// List of instances of the given service type.
        /// </returns>
        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            // With the standard container this yields an empty sequence, not null, when nothing of
            // the type is registered.
            return _serviceProvider.GetServices(serviceType);
        }

        /// <summary>
        /// Gets all instances of the given service.
        /// </summary>
        /// <typeparam name="TService">Type of service.</typeparam>
        /// <returns>
        /// List of instances of the given service type.
        /// </returns>
        public IEnumerable<TService> GetAllInstances<TService>()
        {
            return _serviceProvider.GetServices<TService>();
        }

        /// <summary>Gets an instance of the given service.</summary>
        /// <param name="serviceType">Type of service requested.</param>
        /// <returns>The requested service instance.</returns>
        public object GetInstance(Type serviceType)
        {
            // With the standard container, GetService returns null for an unregistered type rather
            // than throwing.
            return _serviceProvider.GetService(serviceType);
        }

        /// <summary>Gets an instance of the given named service.</summary>
        /// <param name="serviceType">Type of service requested.</param>
        /// <param name="key">Name of registered service you want. May be null.</param>
        /// <returns>The requested service instance.</returns>
        public object GetInstance(Type serviceType, string key)
        {
            return _serviceProvider.GetService(serviceType);
        }

        /// <summary>Gets an instance of the given named service.</summary>
        /// <returns>The requested service instance.</returns>
        public TService GetInstance<TService>()
        {
            return _serviceProvider.GetService<TService>();
        }

        /// <summary>Gets an instance of the given named service.</summary>
        /// <returns>The requested service instance.</returns>
        public TService GetInstance<TService>(string key)
        {
            return _serviceProvider.GetService<TService>();
        }

        /// <summary>
        /// Get instance of service
        /// </summary>
        /// <param name="serviceType">Type of service requested.</param>
        /// <returns>service instance</returns>
        public object GetService(Type serviceType)
        {
            // IServiceLocator extends IServiceProvider, so the locator can itself be handed to
            // code that expects a provider.
            return _serviceProvider.GetService(serviceType);
        }
    }
}
