/*
 * LayoutDefaults registers a set of parameters with mappers and default values, and reports a
 * fixed format version and a title. RecentFileList wraps a caller-supplied StringCollection as a
 * recent-files list with the newest entry first and at most nine entries. It matches paths
 * ignoring case and raises Changed after each change to the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
namespace Nodes
{
    public class LayoutDefaults : PortProtocolBase
    {
        public LayoutDefaults()
        {
            AddParameter(ParameterCatalog.Gain, 0, 256, 1, new LinearMapper(0.0, 4.0), 1.0);
            // This one mapper instance is reused for Ratio, Threshold and Timeout, so all three
            // share the same scaling.
            LinearMapper wordMapper = new LinearMapper(0.0, 43690.0, 0.0, 65535.0);
            AddParameter(ParameterCatalog.Ratio, 261, 2, wordMapper, ResizeToValueCount(new double[] { 1000.0, 1000.0 }));
            AddParameter(ParameterCatalog.Threshold, 265, 2, wordMapper, ResizeToValueCount(new double[] { 2000.0, 2000.0 }));
            AddParameter(ParameterCatalog.Timeout, 269, 2, wordMapper, ResizeToValueCount(new double[] { 1500.0, 1500.0 }));
            AddParameter(ParameterCatalog.Limit, 0, 259, 2, new LinearMapper(0.0, 34.0, 0.0, 696.0), 34.0);
        }

        public override byte FormatVersion
        {
            get
            {
                return 21;
            }
        }

        public override string Title
        {
            get
            {
                return IntegratorNode2.DecodeFirstTable(711273363);
            }
        }

        /// <summary>
        /// Returns first followed by second; key1 and key2 play no part in the result.
        /// </summary>
        internal static string Join(string first, string second, int key1, int key2)
        {
            return string.Concat(first, second);
        }
    }

    public sealed class RecentFileList : IEnumerable<string>, IEnumerable
    {
        private StringCollection files;
        public event EventHandler Changed;

        /// <summary>
        /// The collection is kept by reference, so edits made here also change the caller's
        /// collection. Trimming here drops entries past the ninth without raising Changed.
        /// </summary>
        public RecentFileList(StringCollection files)
        {
            this.files = files;
            Trim();
        }

        void OnChanged()
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot cause a null call.
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public IEnumerator<string> GetEnumerator()
        {
            foreach (string item in files)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Worked case: the tail is 50 - 15 - 3 = 32 characters. A 49-character path comes back
        /// unchanged. An 80-character path keeps its first 15 and last 32 characters, with the
        /// looked-up text between them.
        /// </summary>
        public static string Abbreviate(string path)
        {
            int maxLength = 50;
            if (path.Length < maxLength)
            {
                return path;
            }
            int headLength = 15;
            int tailLength = maxLength - headLength - 3;
            return path.Substring(0, headLength) + MelleniaNative.LookupText(1613392241) + path.Substring(path.Length - tailLength);
        }

        /// <summary>
        /// Scans from the front and returns the first match or -1, so "C:\A.txt" and "c:\a.txt"
        /// count as one entry.
        /// </summary>
        private int IndexOf(string path)
        {
            int index = 0;
            while (index < files.Count)
            {
                if (string.Equals(files[index], path, StringComparison.OrdinalIgnoreCase))
                {
                    return index;
                }
                index = index + 1;
            }
            return -1;
        }

        public void Remove(string path)
        {
            int index = IndexOf(path);
            if (index == -1)
            {
                return;
            }
            files.RemoveAt(index);
            OnChanged();
        }

        /// <summary>
        /// A path already listed, ignoring case, keeps its position and raises no event. A new path
        /// goes to the front, and Trim drops the oldest entry from the end.
        /// </summary>
        public void Add(string path)
        {
            if (IndexOf(path) != -1)
            {
                return;
            }
            files.Insert(0, path);
            Trim();
            OnChanged();
        }

        public void Touch(string path, string previousPath)
        {
            // The lookup uses previousPath when one is given, so a renamed file keeps its slot
            // under the new name.
            int index = IndexOf(previousPath ?? path);
            if (index != -1)
            {
                // This test is case-sensitive, unlike IndexOf, so an entry that differs only in
                // case is rewritten and Changed is raised.
                if (files[index] != path)
                {
                    // The new path replaces the old entry in its place.
                    files[index] = path;
                    OnChanged();
                }
                return;
            }
            files.Insert(0, path);
            Trim();
            OnChanged();
        }

        private void Trim()
        {
            // Removing from the end discards the oldest entries, because new paths are always
            // inserted at index 0.
            while (files.Count > 9)
            {
                files.RemoveAt(files.Count - 1);
            }
        }

        public int Count
        {
            get
            {
                return files.Count;
            }
        }

        public string this[int index]
        {
            get
            {
                return files[index];
            }
        }
    }
}
