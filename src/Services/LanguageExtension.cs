using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace SharpF2.Services
{
    /// <summary> 
    /// MarkupExtension, adding localization ability over ResourceService 
    /// <br></br> used to derive a static translation for a specific resourceKey
    /// </summary> 
    [MarkupExtensionReturnType(typeof (string))]
    public class LanguageExtension : MarkupExtension
    {
        /// <summary> 
        /// Constructor for the Markupextension-Subclass 
        /// </summary> 
        /// <param name="resourceKey">The KEY used to find the corresponding resource item</param> 
        public LanguageExtension(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        /// <summary> 
        /// The KEY used to find the corresponding resource item 
        /// </summary> 
        [ConstructorArgument("resourceKey")]
        public string ResourceKey { get; set; }

        /// <summary> 
        /// We have to override the ProvideValue-method 
        /// </summary> 
        public sealed override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (String.IsNullOrEmpty(ResourceKey))
                throw new InvalidOperationException("The ResourceKey property cannot be null or empty");

            // The target is missing in templates or design-time contexts, and then the value is
            // given once and never refreshed.
            var targetProviderService = serviceProvider.GetService(typeof (IProvideValueTarget)) as IProvideValueTarget;

            if ((targetProviderService != null) && (targetProviderService.TargetObject != null) &&
                (targetProviderService.TargetProperty != null))
            {
                // Held weakly so the static event subscription does not keep the target element
                // alive.
                targetObjectRef = new WeakReference(targetProviderService.TargetObject);
                targetProperty = targetProviderService.TargetProperty;

                // Register us to get updated on language changes 
                LanguageService.UICultureChanged += LocManager_UICultureChanged;
            }

            return ProvideValueInternal(serviceProvider);
        }

        protected WeakReference targetObjectRef;

        // Note: target property can belong to a different object than target! (e.g. a shared instance object from resources) 
        // therefore we also need to store the object 
        protected object targetProperty;

        private void LocManager_UICultureChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary> 
        /// Causes the markup extension to return a fresh value 
        /// </summary> 
        private void Refresh()
        {
            // Unsubscribes lazily, on the first culture change after the target has been
            // collected.
            if (!targetObjectRef.IsAlive)
            {
                LanguageService.UICultureChanged -= LocManager_UICultureChanged;
                return;
            }

            // Passing null works because ProvideValueInternal never uses the service provider.
            object resourceValue = ProvideValueInternal(null);

            // Dependency properties are set through SetValue; plain CLR targets are set through
            // reflection.
            if (targetProperty is DependencyProperty)
            {
                var dependencyObject = targetObjectRef.Target as DependencyObject;
                var targetDependencyProperty = targetProperty as DependencyProperty;

                if (dependencyObject != null)
                {
                    dependencyObject.SetValue(targetDependencyProperty, resourceValue);
                    return;
                }
            }

            else
            {
                object target = targetObjectRef.Target;
                var targetPropertyInfo = targetProperty as PropertyInfo;
                if (targetPropertyInfo != null)
                    targetPropertyInfo.SetValue(target, resourceValue, null);
            }
        }

        /// <summary> 
        /// Provides the value without using the MarkupExtension.ProviderValue(IServiceProvider) 
        /// signature. 
        /// </summary> 
        protected object ProvideValueInternal(IServiceProvider serviceProvider)
        {
            // Placeholder text when no resource manager is loaded.
            if (LanguageService.ResourceManager == null)
                return "(ResourceString)";

            // GetString returns null for a key that is not found.
            return LanguageService.ResourceManager.GetString(ResourceKey);
        }
    }
}
