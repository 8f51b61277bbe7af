/*
 * Carries the project that an event concerns, for example the one that has become current or been
 * chosen.
 */
using System;

namespace TalbeNia.Service
{
    /// <summary>
    /// Carries a project.
    /// </summary>
    public class ProjectEventArgs : EventArgs
    {
        private Project _project;

        public ProjectEventArgs(Project project)
        {
            _project = project;
        }

        public Project Project
        {
            get { return _project; }
        }
    }
}
