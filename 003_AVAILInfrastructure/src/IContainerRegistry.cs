/*
 * Registers types with a container as instances, singletons, per-resolve registrations or scoped
 * registrations. A registration can map one type to another, be given a name, or use a factory.
 * Every registration method returns the registry, so calls can be chained.
 */
using System;

namespace AVAIL.Infrastructure
{
    public interface IContainerRegistry
    {
        /// <summary>
        /// RegisterInstance hands over an object that already exists instead of a type to
        /// construct.
        /// </summary>
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterInstance(Type type, object instance, string name);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterSingleton(Type from, Type to, string name);

        IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod);

        /// <summary>
        /// Each factory comes in two forms: one takes no arguments, and the other receives the
        /// provider so the factory can resolve what it needs.
        /// </summary>
        IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod);

        IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes);

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);

        IContainerRegistry Register(Type type, Func<object> factoryMethod);

        IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod);

        IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes);

        IContainerRegistry RegisterScoped(Type from, Type to);

        IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod);

        IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod);

        /// <summary>
        /// Can check by type alone, or by type and name for named registrations.
        /// </summary>
        bool IsRegistered(Type type);

        bool IsRegistered(Type type, string name);
    }
}
