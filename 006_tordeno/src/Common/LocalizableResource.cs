/*
 * Provides culture-switchable access to strings, objects and streams held by a ResourceManager.
 * One process-wide culture lives in LocalizableResourceCulture. Changing that culture raises an
 * event. Every manager subscribed to it then announces that its indexer changed, so WPF bindings
 * that read through the indexer fetch values again in the new culture. Objects are reached through
 * a nested indexer object that reads through the owning manager.
 */
using System;
using System.Text;
using System.Resources;
using tordeno.Model;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace tordeno.Common
{
    public abstract class AbstractLocalizableResourceManager : ModelBase
    {
        public AbstractLocalizableResourceManager(ResourceManager resourceManager)
        {
            this.ResourceManager = resourceManager;
            // The static event keeps a reference to every manager built, and each of them is
            // notified on every culture change.
            LocalizableResourceCulture.CultureChanged += LocalizableResourceCulture_CultureChanged;
        }
        private void LocalizableResourceCulture_CultureChanged(object sender, EventArgs e)
        {
            // "Item[]" is the property name WPF uses for an indexer, so all bindings of the form
            // [key] refresh at once.
            OnPropertyChanged("Item[]");
        }
        private ResourceManager resourceMan;
        public ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    // Reading resources before a ResourceManager is supplied fails here instead of
                    // with a null reference deeper in.
                    throw new Exception("ResourceManager is null.");
                }
                return resourceMan;
            }
            private set
            {
                resourceMan = value;
            }
        }

        private ObjectResourceManager objectResourceManager;
        public ObjectResourceManager ObjectResources
        {
            get
            {
                // Created on first use and reused afterwards; it reads live through this manager,
                // so it always uses the current culture.
                if (objectResourceManager == null)
                {
                    objectResourceManager = new ObjectResourceManager(this);
                }
                return objectResourceManager;
            }
        }
        public virtual string this[string key]
        {
            get
            {
                // Until a culture is set, Culture is null, and ResourceManager then falls back to
                // the thread's current UI culture.
                return ResourceManager.GetString(key, LocalizableResourceCulture.Culture);
            }
        }
        public string GetString(string key)
        {
            return ResourceManager.GetString(key, LocalizableResourceCulture.Culture);
        }
        public object GetObject(string key)
        {
            return ResourceManager.GetObject(key, LocalizableResourceCulture.Culture);
        }
        public UnmanagedMemoryStream GetStream(string key)
        {
            return ResourceManager.GetStream(key, LocalizableResourceCulture.Culture);
        }
        public class ObjectResourceManager
        {
            private AbstractLocalizableResourceManager resourceManager;
            public ObjectResourceManager(AbstractLocalizableResourceManager resourceManager)
            {
                this.resourceManager = resourceManager;
            }
            public object this[string key]
            {
                get
                {
                    return resourceManager.ResourceManager.GetObject(key, LocalizableResourceCulture.Culture);
                }
            }
        }
    }

    public static class LocalizableResourceCulture
    {
        private static CultureInfo resourceCulture;
        public static event EventHandler CultureChanged;
        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                // The check compares references, so assigning the same instance does nothing,
                // while a different CultureInfo object for the same culture still raises the
                // event.
                if (!ReferenceEquals(resourceCulture, value))
                {
                    resourceCulture = value;
                    if (CultureChanged != null)
                    {
                        CultureChanged(typeof(LocalizableResourceCulture), EventArgs.Empty);
                    }
                }
            }
        }
    }
}
