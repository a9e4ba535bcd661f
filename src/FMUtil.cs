/*
 * Small helpers the scripts share: colours from 0-255 values, thousands separators, replaying a
 * widget's tweens, reading and writing cached files, and checking a JSON object for a key.
 */
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Util
{
    public class FMUtil
    {
        public static Color ColorPercentFromBinary(float r, float g, float b, float a)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        public static string FormatComma(int value)
        {
            return value.ToString("#,##0");
        }

        /// <summary>
        /// Puts the object's tweens back to their start and plays them again after the delay.
        /// </summary>
        public static void ResetTweener(GameObject target, float delay = 0f)
        {
            foreach (UITweener tweener in target.GetComponents<UITweener>())
            {
                tweener.delay = delay;
                tweener.ResetToBeginning();
                tweener.PlayForward();
            }
        }

        /// <summary>
        /// Reads the whole file, or gives null when it does not exist.
        /// </summary>
        public static void ReadFile(string path, out byte[] buffer)
        {
            buffer = File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static void WriteFile(byte[] buffer, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, buffer);
        }

        public static bool JsonDataContainsKey(LitJson.JsonData data, string key)
        {
            return ClientUtil.JsonDataContainsKey(data, key);
        }
    }
}
