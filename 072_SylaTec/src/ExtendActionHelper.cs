/*
 * Starts and stops the extension text effects together. It also records which action types apply
 * to both text and model targets, so that a model target can get its own icon name.
 */
using PriviZo.ActionComponent;
using System.Collections.Generic;
using System.Linq;

namespace SylaTec
{
    public static class ExtendActionHelper
    {
        public const string ModelSuff = "_Model";

        public static void Init()
        {
            ActionOpenTextEffect.Init();
            ActionSwingTextEffect.Init();
            ActionFlipEffect.Init();
            ActionFadeEffect.Init();
            ActionTextFlowLightEffect.Init();
            // The text effects that models take too: their icons differ by target.
            MultiTypeActions.Add(ActionTypeID.OpenText);
            MultiTypeActions.Add(ActionTypeID.TextFlowLight);
        }

        public static void Release()
        {
            ActionOpenTextEffect.Release();
            ActionSwingTextEffect.Release();
            ActionFlipEffect.Release();
            ActionFadeEffect.Release();
            ActionTextFlowLightEffect.Release();
            // Clearing the list means a Release followed by Init starts with no duplicate entries.
            MultiTypeActions.Clear();
        }

        private static readonly List<ActionTypeID> MultiTypeActions = new List<ActionTypeID>();

        public static bool IsMultiType(ActionTypeID id)
        {
            return MultiTypeActions.Contains(id);
        }

        public static bool IsMultiType(string id)
        {
            // This matches by enum name and is case-sensitive, so "OpenText" matches
            // ActionTypeID.OpenText but "opentext" does not.
            return MultiTypeActions.Any(action => action.ToString().Equals(id));
        }

        /// <summary>
        /// For example, ("icon", true) gives "icon_Model" and ("icon", false) gives "icon". A null
        /// or empty name gives an empty string for either flag.
        /// </summary>
        public static string CheckImageName(bool isModel, string imageName)
        {
            if (string.IsNullOrEmpty(imageName)) return string.Empty;

            if (isModel)
            {
                imageName += ModelSuff;
            }

            return imageName;
        }
    }
}
