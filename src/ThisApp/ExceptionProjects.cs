/*
 * Holds a list of document path strings, null until assigned.
 */
using System.Collections.Generic;

namespace LanvoRo.ThisApp
{
    public class ExceptionProjects
    {
        public List<string> DocPaths;
    }
}
