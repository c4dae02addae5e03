/*
 * Wraps the stack-area routes on the same pattern as the site-closing-correction connection, with
 * the same first five call shapes and no accomplish-code list. The years list takes no arguments.
 * Year, month and revision select the orderer-category list and the years entity of one period.
 * Adding an orderer category code selects one category entity or the stack-area result.
 */
using Privizo.WebAPI.Entities.StackAreas;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class StackAreaConnection : ConnectionBase
    {
        public Task<IList<StackAreaYearsEntity>> GetAllStackAreaYears()
        {
            return Get<IList<StackAreaYearsEntity>>(this.WebApi("StackArea/GetAllStackAreaYears"));
        }
        public Task<IList<StackAreaOrdererCategoryEntity>> GetAllStackAreaOrdererCategories(string year, string month, short revision)
        {
            // The property names year, month and revision come from the parameters, so Get always
            // receives them under exactly those names.
            return Get<IList<StackAreaOrdererCategoryEntity>>(this.WebApi("StackArea/GetAllStackAreaOrdererCategories"),
                new
                {
                    year, month, revision
                });
        }
        public Task<StackAreaYearsEntity> GetStackAreaYears(string year, string month, short revision)
        {
            return Get<StackAreaYearsEntity>(this.WebApi("StackArea/GetStackAreaYears"),
                new
                {
                    year, month, revision
                });
        }
        public Task<StackAreaOrdererCategoryEntity> GetStackAreaOrdererCategory(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<StackAreaOrdererCategoryEntity>(this.WebApi("StackArea/GetStackAreaOrdererCategory"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        public Task<StackAreaResultEntity> GetStackArea(string year, string month, short revision, string ordererCategoryCode)
        {
            // Revision travels as a short, unlike year and month, which are strings.
            return Get<StackAreaResultEntity>(this.WebApi("StackArea/GetStackArea"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
    }
}
