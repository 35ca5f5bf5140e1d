/*
 *  Overview  :CRC32計算クラス
 */
using System;

namespace TotalCareSetup.Common.Utility {

    /// <summary>
    /// CRC32計算クラス
    /// </summary>
    public class CRC32Util {

        #region フィールド

        /// <summary>
        /// CRC32テーブル
        /// </summary>
		protected uint[] tableCRC32_;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CRC32Util() {

            // テーブルインスタンスを生成
            tableCRC32_ = new uint[256];
            
            uint c;
            uint lngSeed = 0xEDB88320;
            int n, k;

            // Fills the lookup table so that each later byte costs one lookup instead of eight bit
            // steps; entry n is the remainder of byte n after eight reflected shift steps.
            for (n = 0; n < 256; n++) {

                c = (uint)n;

                for (k = 8; k > 0; k--) {

                    // When the low bit shifted out is 1, the reflected polynomial is XORed in; for
                    // example, n = 1 ends as 0x77073096.
                    if ((c & 1) == 1) {
                        c = (c >> 1) ^ lngSeed;
                    }
                    else {
                        c = c >> 1;
                    }
                
                }
                tableCRC32_[n] = c;
            }
        }
        #endregion

        #region 公開メソッド

        /// <summary>
        /// バッファーストリームのＣＲＣチェック
        /// </summary>
        /// <param name="_obj_buff_stream"></param>
        /// <returns></returns>
        public long getCRC32(System.IO.BufferedStream _obj_buff_stream) {

            int buff;

            // The register starts as all ones and is inverted on return, which is standard CRC-32
            // conditioning, so empty input gives 0.
            uint crc32_value = UInt32.MaxValue;

            // Reads from the stream's current position until ReadByte returns -1, and leaves the
            // stream at its end.
            while ((buff = _obj_buff_stream.ReadByte()) != -1) {
                CalcCrc32((byte)buff, ref crc32_value);
            }

             // The value is inverted as a uint before widening, so the long result always lies in
             // 0 to 0xFFFFFFFF.
             return ~crc32_value;
        }

        /// <summary>
        /// 文字列の CRC 計算
        /// </summary>
        /// <param name="_str_buff"></param>
        /// <returns></returns>
        public long getCRC32(string _str_buff) {

            uint crc32_value = UInt32.MaxValue;

            for (int i = 0; i < _str_buff.Length; i++) {
                
                // The cast keeps only the low 8 bits of each char, so U+0141 and U+0041 add the
                // same byte.
                CalcCrc32((byte)_str_buff[i], ref crc32_value);
            }

            return ~crc32_value;

        }

        /// <summary>
        /// Byte配列の CRC 計算
        /// </summary>
        /// <param name="_buffer"></param>
        /// <returns></returns>
        public long getCRC32(byte[] _buffer) {

            uint crc32_value = UInt32.MaxValue;

            for (int i = 0; i < _buffer.Length ;i++) {
                
                CalcCrc32(_buffer[i], ref crc32_value);
            }

            return ~crc32_value;

        }

        #endregion

        #region 非公開メソッド
        /// <summary>
        /// The register's low byte XOR the input byte picks the table entry, which is XORed into
        /// the register shifted right by 8.
        /// </summary>
        private void CalcCrc32(byte _byte_buff, ref uint _crc32_value) {

            _crc32_value = (_crc32_value >> 8) ^ tableCRC32_[_byte_buff ^ (_crc32_value & 0xff)];
            
        }
        #endregion

    }
}
