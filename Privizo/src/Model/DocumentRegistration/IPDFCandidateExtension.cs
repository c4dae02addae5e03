/*
 * Builds a new stack from a chosen PDF entry. Both arguments are checked first, though the
 * connection pool is used only for basic unit prices. A price table header builds its stack with
 * no location. A basic unit price header is routed by its hierarchy category type, either through
 * a database lookup for the default category or by code alone for a registered basic unit price. A
 * null result at any stage becomes an exception and is never returned.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using Privizo.Types;
using System;

namespace Privizo.Model.DocumentRegistration
{
    public static class IPDFCandidateExtension
    {
        public static IStack CreateStackByPDFCandidate(this IPDFCandidate candidate, StackManager stackManager, BasicUnitPriceDBConnectionPool connectionPool)
        {
            if (stackManager == null)
            {
                throw new ArgumentNullException();
            }

            if (connectionPool == null)
            {
                throw new ArgumentNullException();
            }

            if (candidate is PriceTableHeaderEntity priceTableHeader)
            {
                // A null location here means PDF price tables never get a location, unlike the
                // keyword path with a specific standard.
                return priceTableHeader.CreateStack(stackManager, null);
            }
            else if (candidate is BasicUnitPriceHeaderEntity basicUnitPrice)
            {
                return CreateStack(basicUnitPrice, stackManager, connectionPool);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private static IStack CreateStack(
            BasicUnitPriceHeaderEntity basicUnitPrice,
            StackManager stackManager, 
            BasicUnitPriceDBConnectionPool connectionPool)
        {
            // The switch picks a factory delegate rather than a stack, so an unsupported category
            // throws when the arm is chosen and the chosen work runs only at Invoke below. The
            // cast on the first arm gives the whole switch its Func<IStack> type.
            var result = basicUnitPrice.HierarchyCategoryType switch
            {
                BasicUnitPriceHierarchyCategoryType.Default => (Func<IStack>)(() =>
                {
                    // The category key is built from the header's year, month, revision and
                    // category code, and it serves both as the database lookup key and as input to
                    // the stack builder.
                    var basicUnitPriceCategory = new Privizo.Core.Entities.BasicUnitPriceCategoryEntity(
                        basicUnitPrice.BasicUnitPriceYear,
                        basicUnitPrice.BasicUnitPriceMonth,
                        basicUnitPrice.BasicUnitPriceRevision,
                        basicUnitPrice.BasicUnitPriceCategoryCode);


                    // A missing database entry throws here, which is what the null-forgiving
                    // operator below relies on.
                    var basicUnitPriceDBEntitySet = connectionPool.SelectBasicUnitPrice(basicUnitPriceCategory, basicUnitPrice.BasicUnitPriceCode)
                        ?? throw new System.Exception();



                    return DocumentRegistrationUtility.CreateBasicUnitPriceStack(
                        stackManager,
                        basicUnitPriceDBEntitySet!,
                        basicUnitPriceCategory,
                        basicUnitPrice.BasicUnitPriceCode,
                        stackManager.GetUpperConstructionPackageDetail(
                            stackManager.Construction.RpSelectedStackId.Value,
                            false));
                }
                ),
                BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice => () =>
                {
                    // Registered basic unit prices need only their code and no database lookup.
                    return DocumentRegistrationUtility.CreateRegistrationBasicUnitPriceStack(stackManager, basicUnitPrice.BasicUnitPriceCode);
                },
                _ => throw new NotSupportedException()
            };

            // Invoke runs the chosen factory, and a null stack from either builder throws.
            return result.Invoke() ?? throw new System.Exception();
        }
    }
}
