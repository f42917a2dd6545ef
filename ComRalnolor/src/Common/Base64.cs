using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Com.Ralnolor.Common {
    /// <summary>
    /// Base64 helpers built on the streaming crypto transforms. The string overloads use UTF-8 both
    /// for the text and for the Base64 characters.
    /// </summary>
    public abstract class Base64 {
        public static byte[] Base64Encode(byte[] inputBytes) {
            var transform = new ToBase64Transform();

            byte[] outputBytes = new byte[transform.OutputBlockSize];
            // The initial capacity is the exact encoded length, ceil(n/3)*4; e.g. 5 bytes gives 8
            // characters.
            using (MemoryStream ms = new MemoryStream((inputBytes.Length + 3 - 1) / 3 * 4)) {
                // These transforms report CanTransformMultipleBlocks as false, so the block loop
                // always runs. If that were true, nothing would be written and an empty array
                // would come back.
                if (!transform.CanTransformMultipleBlocks) {
                    int inputOffset = 0;
                    int inputBlockSize = transform.InputBlockSize;
                    // Whole 3-byte blocks are encoded 4 output bytes at a time while more than one
                    // block is left. The remaining 1 to 3 bytes, or none for empty input, go to
                    // TransformFinalBlock, which adds '=' padding.
                    while (inputBytes.Length - inputOffset > inputBlockSize) {
                        transform.TransformBlock(inputBytes, inputOffset, inputBytes.Length - inputOffset, outputBytes, 0);
                        inputOffset += transform.InputBlockSize;
                        ms.Write(outputBytes, 0, transform.OutputBlockSize);
                    }
                    outputBytes = transform.TransformFinalBlock(inputBytes, inputOffset, inputBytes.Length - inputOffset);
                    ms.Write(outputBytes, 0, outputBytes.Length);
                }
                if (!transform.CanReuseTransform) {
                    transform.Clear();
                }
                return ms.ToArray();
            }
        }

        public static byte[] Base64Decode(byte[] inputBytes) {
            var transform = new FromBase64Transform();

            byte[] outputBytes = new byte[transform.OutputBlockSize];
            // The capacity estimate is ceil(n/4)*3 and is only a hint. Padding or skipped
            // whitespace make the real output shorter.
            using (MemoryStream ms = new MemoryStream((inputBytes.Length + 4 - 1) / 4 * 3)) {
                if (!transform.CanTransformMultipleBlocks) {
                    int inputOffset = 0;
                    int inputBlockSize = transform.InputBlockSize;
                    // The decoder takes one input byte per block and buffers characters until it
                    // has 4, so a block gives 0 or 3 bytes. Invalid Base64 throws FormatException.
                    while (inputBytes.Length - inputOffset > inputBlockSize) {
                        int count = transform.TransformBlock(inputBytes, inputOffset, transform.InputBlockSize, outputBytes, 0);
                        inputOffset += transform.InputBlockSize;
                        ms.Write(outputBytes, 0, count);
                    }
                    outputBytes = transform.TransformFinalBlock(inputBytes, inputOffset, inputBytes.Length - inputOffset);
                    ms.Write(outputBytes, 0, outputBytes.Length);
                }
                if (!transform.CanReuseTransform) {
                    transform.Clear();
                }
                return ms.ToArray();
            }

        }

        public static String Base64Encode(String input) {
            var bytes = Encoding.UTF8.GetBytes(input);
            return Encoding.UTF8.GetString(Base64Encode(bytes));
        }

        /// <summary>
        /// The decoded bytes are read as UTF-8, so any bytes that are not valid UTF-8 become
        /// replacement characters.
        /// </summary>
        public static String Base64Decode(String input) {
            var bytes = Encoding.UTF8.GetBytes(input);
            return Encoding.UTF8.GetString(Base64Decode(bytes));
        }
    }
}
