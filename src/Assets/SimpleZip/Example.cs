/*
 * Round-trips a sentence through Zip at Start and shows the plain, compressed and decompressed
 * text in a UI label.
 */
namespace Assets.SimpleZip
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class Example : MonoBehaviour
    {
        public Text Text;

        public void Start()
        {
            try
            {
                var plainText = "El perro de San Roque no tiene rabo porque Ramón Rodríguez se lo ha robado.";

                // The sentence is repeated five times, giving a longer input made of repeated
                // content.
                plainText = plainText + plainText + plainText + plainText + plainText;

                var compressedString = Zip.CompressToString(plainText);

                var decompressed = Zip.Decompress(compressedString);

                Text.text = string.Format("Plain text: {0}\n\nCompressed: {1}\n\nDecompressed: {2}", plainText, compressedString, decompressed);
            }
            catch (Exception exception)
            {
                // Any failure is shown in the label in place of the results.
                Text.text = exception.ToString();
            }
        }

    }
}
