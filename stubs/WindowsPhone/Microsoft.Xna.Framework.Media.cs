// Stand-in for XNA's media library on the phone: the "Saved Pictures" album is the folder that the
// setting PHONE_SAVED_PICTURES names, else "Saved Pictures" in the working directory.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        public void SavePicture(string name, Stream source)
        {
            string album = Environment.GetEnvironmentVariable("PHONE_SAVED_PICTURES") ?? "Saved Pictures";
            Directory.CreateDirectory(album);
            string path = Path.GetFullPath(Path.Combine(album, name));
            using (FileStream file = File.Create(path))
            {
                // XNA's SavePicture returns the saved Picture; this one returns nothing.
                source.CopyTo(file);
            }
            Console.WriteLine("[saved] " + path);
        }
    }
}
