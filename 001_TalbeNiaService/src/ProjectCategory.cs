using System.Collections.Generic;

namespace TalbeNia.Service
{
    /// <summary>
    /// The projects that share a category name.
    /// </summary>
    public class ProjectCategory
    {
        private string _categoryName;
        private string _categoryKey;
        private List<Project> _projects = new List<Project>();

        public string CategoryName
        {
            get { return _categoryName; }
            set { _categoryName = value; }
        }

        /// <summary>
        /// The key of the category's menu.
        /// </summary>
        public string CategoryKey
        {
            get { return _categoryKey; }
            set { _categoryKey = value; }
        }

        public List<Project> Projects
        {
            get { return _projects; }
        }
    }
}
