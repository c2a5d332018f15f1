/*
 * Category record with an id, name, description, icon, parent id and dimension id.
 */
namespace EltaTix.ResourcesCenterData.DataModel
{
    public class ThreeDFrontCategories
    {
        public string id;

        public string name;

        public string description;

        public string icon;

        public string parent_id;

        public string dimension_id;
    }
}
