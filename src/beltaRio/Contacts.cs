/*
 * Holds a file's name, path, size and modified time as text; Details labels the path by how long
 * the Size text is.
 */
namespace beltaRio
{
    class Contacts
    {
        public string FileName { get; set; }
        public string Path { get; set; }
        public string Size { get; set; }
        public string LastModified { get; set; }

        public string Details
        {
            get
            {
                // Size longer than four characters gives "Path:"; otherwise the label is "path:"
                // with a trailing space.
                if (Size.Length > 4)
                {
                    return string.Format(@"Path:{0}", Path);
                }

                return string.Format(@"path:{0} ", Path);
            }
        }
    }
}
