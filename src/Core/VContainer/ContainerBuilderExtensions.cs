using UnityEngine;
using VContainer;

namespace Core.VContainer
{
    /// <summary>
    /// The four ways the scopes register things; they are not interchangeable.
    /// </summary>
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// A singleton made by the container, registered as its interfaces and itself, so entry point
        /// interfaces run.
        /// </summary>
        public static RegistrationBuilder Bind<T>(this IContainerBuilder builder)
        {
            return builder.Register<T>(Lifetime.Singleton).AsImplementedInterfaces().AsSelf();
        }

        /// <summary>
        /// The object as it is, with nothing injected into it.
        /// </summary>
        public static RegistrationBuilder BindInstance<T>(this IContainerBuilder builder, T instance)
        {
            return builder.RegisterInstance(instance);
        }

        /// <summary>
        /// A component already in the scene, injected when the container is built.
        /// </summary>
        public static RegistrationBuilder BindComponent<T>(this IContainerBuilder builder, T component) where T : Component
        {
            return builder.RegisterComponent(component);
        }

        /// <summary>
        /// The scene's own instance, made from the prefab and injected when first needed.
        /// </summary>
        public static RegistrationBuilder BindPrefab<T>(this IContainerBuilder builder, T prefab) where T : Component
        {
            return builder.RegisterComponentInNewPrefab(prefab, Lifetime.Scoped);
        }
    }
}
