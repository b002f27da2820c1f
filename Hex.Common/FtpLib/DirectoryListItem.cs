/*
 * Holds one entry of an FTP directory listing as plain settable values: the raw permission flags,
 * owner and group names, whether the entry is a directory or symbolic link, its name, a time stamp
 * and a link target path. Nothing here parses or validates, so whoever builds an item must fill
 * each property itself.
 */
using System;

namespace Hex.Common.FtpLib
{
    /// <summary>
    /// Summary description for DirectoryListItem.
    /// </summary>
    public class DirectoryListItem
    {
        /// <summary>
        /// Kept as the raw text from the listing, with no parsing into permission bits.
        /// </summary>
        private string flags;
        private string owner;
        private string group;
        private bool isDirectory;
        private bool isSymLink;
        private string name;
        /// <summary>
        /// Stays DateTime.MinValue until assigned.
        /// </summary>
        private DateTime creationTime;
        private string symLinkTargetPath;

        public string SymLinkTargetPath
        {
            get { return symLinkTargetPath; }
            set { symLinkTargetPath = value; }
        }

        public string Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        public string Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string Group
        {
            get { return group; }
            set { group = value; }
        }

        public bool IsDirectory
        {
            get { return isDirectory; }
            set { isDirectory = value; }
        }

        public bool IsSymLink
        {
            get { return isSymLink; }
            set { isSymLink = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public DateTime CreationTime
        {
            get { return creationTime; }
            set { creationTime = value; }
        }
    }
}
