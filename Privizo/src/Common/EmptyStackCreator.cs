/*
 * Adds an empty stack of the chosen kind under the stack that the page shows
 * (Construction.RpDisplayStackId), as the add commands of the stack pages and of the
 * classification tree ask; the tree points RpDisplayStackId at the intended parent first.
 */
using Privizo.Core;
using Privizo.Model.DocumentRegistration;

namespace Privizo.Common
{
    public static class EmptyStackCreator
    {
        public static void Create(CreateStackType createStackType)
        {
            switch (createStackType)
            {
                case CreateStackType.Classification:
                    DocumentRegistrationUtility.AddClassification(CoreContext.Construction.RpDisplayStackId.Value);
                    break;
            }
        }
    }
}
