/*
 * Holds a three-part version of the form a.b.c and orders versions part by part; BundleUpdate uses
 * it to compare the local and remote version lists.
 */
using System;
using UnityEngine;

namespace Fenvitec
{
    public class Ver
    {
        private int v1;
        private int v2;
        private int v3;

        public Ver(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Debug.LogError("Error: parse Ver error, invalid text is null or empty.");
                return;
            }
            var items = text.Split(new char[] { '.' });
            // Parts beyond the third are ignored. When a part fails to parse, it stays 0 and only
            // an error is logged.
            if (items == null || items.Length < 3)
            {
                Debug.LogError("Error: parse Ver error, invalid text = " + text);
                return;
            }
            if(!int.TryParse(items[0], out v1))
            {
                Debug.LogError("Error: parse Ver error, invalid v1 = " + items[0]);
            }
            if (!int.TryParse(items[1], out v2))
            {
                Debug.LogError("Error: parse Ver error, invalid v2 = " + items[1]);
            }
            if (!int.TryParse(items[2], out v3))
            {
                Debug.LogError("Error: parse Ver error, invalid v3 = " + items[2]);
            }
        }

        public Ver()
        {

        }

        /// <summary>
        /// Returns 1, -1 or 0, comparing numerically from the first part onward: 1.2.10 against
        /// 1.3.0 gives -1.
        /// </summary>
        public int Compare(Ver other)
        {
            if (this.v1 != other.v1)
            {
                return this.v1 > other.v1 ? 1 : -1;
            }
            if (this.v2 != other.v2)
            {
                return this.v2 > other.v2 ? 1 : -1;
            }
            if (this.v3 != other.v3)
            {
                return this.v3 > other.v3 ? 1 : -1;
            }
            return 0;
        }

        public void Increase()
        {
            // Bumps only the last part.
            v3++;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", v1, v2, v3);
        }
    }
}
