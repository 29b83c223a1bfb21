/*
 * Looks up localized strings in the embedded resource set through one shared instance, created on
 * first use by Instance, and switches the interface language. UpdateLocalLanguage sets the culture
 * on LocalizableResourceCulture and saves the language name to the configuration under the
 * Language node, so the choice lasts past this run.
 */
using System;
using System.Text;
using tordeno.Common;

namespace tordeno.Properties
{
    public class ResourceStrings : AbstractLocalizableResourceManager
    {
        private static ResourceStrings instance;

        public static ResourceStrings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ResourceStrings();
                }
                return instance;
            }
        }
        public ResourceStrings()
            : base(new System.Resources.ResourceManager("tordeno.Properties.Resources",
                System.Reflection.Assembly.GetExecutingAssembly()))
        {
        }

        /// <summary>
        /// Every lookup goes through Instance, so the first call builds the shared manager over the
        /// "tordeno.Properties.Resources" set.
        /// </summary>
        public static string GetValueByKey(string key)
        {
            return Instance.GetString(key);
        }

        public static void UpdateLocalLanguage(string languageName)
        {
            // CreateSpecificCulture turns a neutral name into a specific culture, such as "en"
            // into "en-US", and throws for a name it does not know; in that case the configuration
            // write below does not run.
            LocalizableResourceCulture.Culture = System.Globalization.CultureInfo.CreateSpecificCulture(languageName);
            GlobalManage.WriteConfig(Common.Enum.SystemParamNode.Language.ToString(), languageName);
        }
    }

    /// <summary>
    /// Rs adds nothing to ResourceStrings and gives the same static members under a shorter name.
    /// </summary>
    public class Rs : ResourceStrings { }
}
