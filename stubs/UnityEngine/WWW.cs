// Stand-in for Unity's WWW: reads file:// URLs and plain paths from disk, at once; yielding it
// waits one frame. A missing file, or any other scheme, ends in an error with no bytes.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : YieldInstruction, IDisposable
    {
        AssetBundle mAssetBundle;

        public WWW(string url)
        {
            url = url ?? "";
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            bytes = new byte[0];
            if (path.Contains("://"))
            {
                error = "Unsupported URL: " + url;
            }
            else if (!File.Exists(path))
            {
                error = "Cannot open file: " + path;
            }
            else
            {
                bytes = File.ReadAllBytes(path);
            }
            this.url = url;
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return true; }
        }

        public string error { get; private set; }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>
        /// The bundle in the bytes, read once.
        /// </summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (mAssetBundle == null && error == null)
                {
                    mAssetBundle = AssetBundle.Load(text, Path.GetFileName(url));
                }
                return mAssetBundle;
            }
        }

        public void Dispose()
        {
        }
    }
}
