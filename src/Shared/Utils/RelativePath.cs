using System.IO;

namespace Shared.Utils
{
    /// <summary>
    /// This class serves as a wrapper for joining paths which might contain unset (nul-valued) components.
    /// For example the components are used to generate a relative path in the file system.
    /// </summary>
    public struct RelativePath
    {
        /// <summary>
        /// Path component to the file or folder representing the working directory.
        /// The path is relative to the implementations working directory.
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Path relative to the <see cref="WorkingDirectory"/>.
        /// </summary>
        public string Subpath { get; set; }

        /// <summary>
        /// Returns the concatenation of the <see cref="WorkingDirectory"/> and the <see cref="Subpath"/> property.
        /// </summary>
        /// <returns>File system path</returns>
        public string Path => System.IO.Path.Combine(WorkingDirectory ?? "", Subpath ?? "");

        public RelativePath(string workingDirectory, string subpath = null)
        {
            WorkingDirectory = workingDirectory;
            Subpath = subpath;
        }

        public RelativePath(RelativePath path, string subpath)
        {
            WorkingDirectory = path.WorkingDirectory;
            Subpath = System.IO.Path.Combine(path.Subpath ?? "", subpath ?? "");
        }
    }
}
