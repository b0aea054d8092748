// Stand-in for the NatShare sharing plugin (NatShareU): saving to the camera roll copies the file
// into a camera-roll folder under the temporary path; sharing logs.
using System.IO;
using UnityEngine;

namespace NatShareU
{
    public static class NatShare
    {
        /// <summary>Stand-in only: the folder that stands for the phone's camera roll.</summary>
        public static string CameraRollPath { get { return Path.Combine(Path.GetTempPath(), "natshare-camera-roll"); } }

        /// <summary>Copies (or, with copy false, moves) the file into the camera roll, under the album's folder if one is named.</summary>
        public static bool SaveToCameraRoll(string path, string album = "", bool copy = true)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("NatShare: no file to save at " + path);
                return false;
            }
            string folder = string.IsNullOrEmpty(album) ? CameraRollPath : Path.Combine(CameraRollPath, album);
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, Path.GetFileName(path));
            if (copy) File.Copy(path, target, true);
            else
            {
                if (File.Exists(target)) File.Delete(target);
                File.Move(path, target);
            }
            Debug.Log("NatShare: saved " + path + " to the camera roll at " + target);
            return true;
        }

        public static bool Share(string path)
        {
            Debug.Log("NatShare: share " + path);
            return true;
        }
    }
}
