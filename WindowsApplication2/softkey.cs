/*
 * Wraps a native key library through P/Invoke and builds small string, arithmetic, comparison and
 * logic helpers whose results depend on a plugged-in hardware key. Ini or Ini_2 must run first.
 * They scan key slots with FindPort, store the found path in the static KeyPath and set the
 * HKey/LKey pair that every later call needs. Each helper then decodes its own 16-byte table with
 * E_Dec_6 and passes up to four short values through CalculateEx_2 on the key. It then mixes the
 * outputs with local XOR and rotate steps. Native results land in the shared static LastError,
 * which YGetLastError reads.
 */
using System;
using System.Windows.Forms;

namespace WindowsApplication2
{
    public class softkey
    { 
        #region //封装My3l_Ex.dll函数

        /// <summary>
        /// These imports set no CharSet, so the DllImport default of ANSI marshalling applies to
        /// every string and StringBuilder below. The callers in this class treat a return of 0 as
        /// success and anything else as an error code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int FindPort_3(string filename, int start, System.Text.StringBuilder OutKeyPath);

        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int FindPort_4(string filename, int start, string HKey, string LKey, System.Text.StringBuilder OutKeyPath);

        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int Cal_2(string filename, int start, int pos, ref short a, ref short b, ref short c, ref short d, string KeyPah, int cycle);

        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int CalculateEx_3(string filename, int start, int pos, ref short a, ref short b, ref short c, ref short d, string KeyPah, int cycle);

        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int E_Ex_3(string HKey, string LKey, string filename, string filename_lll, string KeyPah);

        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int GetIDVersionEx(ref int ID, ref short version, string KeyPah);

        /// <summary>
        /// Reads one byte at Address into OutData. F_ReadKey calls this eight times to rebuild the
        /// key pair.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int YReadEx(int Address, ref byte OutData, string KeyPah);

        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int YWriteEx(byte OutData, int Address, string KeyPah);

        /// <summary>
        /// The buffer is marked In and Out, so the native side writes into the caller's own array.
        /// The array must already hold at least vlen bytes.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int ReadString([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] byte[] OutString, int Address, int vlen, string KeyPah);

        /// <summary>
        /// Writes the path of the key found at index start into OutKeyPath. Ini and Ini_2 give the
        /// builder a capacity of 260.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int FindPort(int start, System.Text.StringBuilder OutKeyPath);

        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int WriteString(string OutString, int Address, string KeyPah);

        /// <summary>
        /// Decodes the 16-byte array_ele2 into out_array using the HKey/LKey pair. Every caller
        /// passes a fresh 16-byte out_array, which then becomes the table for CalculateEx_2.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int E_Dec_6([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string HKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string LKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] array_ele2, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] out_array, string KeyPah);

        /// <summary>
        /// The four shorts are both inputs and outputs. Every call in this class passes mylen 16
        /// (the decoded table length) and cycle 2000.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int CalculateEx_2([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)]byte[] array_ele, ref short a, ref short b, ref short c, ref short d, string KeyPath_2, int mylen, int cycle);

        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int ConnectServer(string servername,int port);
        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern int DisconnectServer();

        /// <summary>
        /// ServerConnect always calls this with 60000 and true.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("My3l_Ex.dll")]
        public static extern void AutoDisConnect(uint timer,bool biao);

        #endregion

        #region //变量

        /// <summary>
        /// Declared long although the native calls return int. compare also stores -3 here for an
        /// unknown operator.
        /// </summary>
        private static long LastError;             //读写操作结果错误代码
        /// <summary>
        /// KeyPath is static and never initialized here, so it stays null until Ini or Ini_2
        /// assigns it. After that, every instance passes the same path to the native calls.
        /// </summary>
        private static string KeyPath;             //记录软件狗所在的串口（并口）号
        /// <summary>
        /// The pair is per instance, unlike KeyPath. F_ReadKey or Ini_2 fills it, and every E_Dec_6
        /// call passes it, so an instance that ran neither passes null for both.
        /// </summary>
        private string E_Hkey;                     //加密狗InitKey的硬件级
        private string E_Lkey;
        #endregion

        #region //构造函数
        /// <summary>
        /// LastError and KeyPath are static, so every softkey instance shares one key path and one
        /// error code. A new instance resets the error for all of them.
        /// </summary>
        public softkey()
        {

            LastError = 0;                          //构造函数

        }

        #endregion
        /// <summary>
        /// Returns 0 on success. On failure it shows the error code in a message box.
        /// AutoDisConnect is armed with 60000 and true whether or not the connect succeeded.
        /// </summary>
        public long ServerConnect(string servername, int port)
        {
            LastError=ConnectServer(servername, port);
            if(LastError!=0)
            {
                System.Windows.Forms.MessageBox.Show("不能连接服务器程序，错误码为："+LastError.ToString());
            }
            AutoDisConnect(60000,true);
            return LastError;
        }
        public int ServerDisConnect()
        {
            // Returns the native result directly without storing it in LastError.
            return DisconnectServer();
        }
        #region //获取错误码
        /// <summary>
        /// Holds the result of the last native call made by any instance. compare sets it to -3 for
        /// an unknown operator.
        /// </summary>
        public long YGetLastError()
        {
            return LastError;
        }
        #endregion

        /// <summary>
        /// Builds E_Hkey from key bytes 0..3 and E_Lkey from bytes 4..7 as uppercase hex. Each byte
        /// is prepended, so byte 3 ends up first. Example: bytes 01,02,0A,FF give "FF0A0201". Any
        /// failed read returns false and leaves the strings partly built.
        /// </summary>
        public bool F_ReadKey()
        {
            byte a = 0;
            int b = 0;
            E_Hkey = "";
            E_Lkey = "";
            for (; b < 4; b++)
            {
                // The same byte variable a is reused for every read. Addresses 0..3 make up the
                // high half of the pair.
                if (YReadEx(b, ref a, KeyPath) != 0) return false;
                E_Hkey = a.ToString("X2") + E_Hkey;
            }
            // b is reset to 4 so this loop reads addresses 4..7, the low half of the pair.
            for (b = 4; b < 8; b++)
            {
                if (YReadEx(b, ref a, KeyPath) != 0) return false;
                E_Lkey = a.ToString("X2") + E_Lkey;
            }
            return true;
        }

        #region //连接指定口令的加密锁
        public bool Ini()
        {
            // This table is decoded by E_Dec_6 with the pair read from key memory, and the decoded
            // bytes feed CalculateEx_2.
            byte[] w_str ={0xD2,0x61,0xC0,0xC9,0x68,0x4F,0x75,0x9F,0xC3,0x19,0xAC,0x70,0xD1,0x95,0xAA,0x57};
            byte[] w_str_2 = new byte[16];
            System.Text.StringBuilder KeyPathBuilder = new System.Text.StringBuilder("", 260);
            LastError = 0;
            // a is the slot index passed to FindPort. It goes up by one on each pass, so each key
            // found is tried once.
            short a = 0;    //位置
            // b..e are not reset between passes. A second pass therefore sends the previous pass's
            // outputs into CalculateEx_2 as its inputs.
            short b = 0;
            short c = 0;
            short d = 0;
            short e = 0;


            // The loop only goes on while LastError is 0. Any failing native call ends the scan
            // and leads to the message box and false.
            while (LastError == 0)
            {
               
                LastError = FindPort(a, KeyPathBuilder); //从第a位开始查找XX锁
                
                // KeyPath is assigned before the error check, so after a failed scan it holds
                // whatever FindPort last wrote into the builder.
                KeyPath =KeyPathBuilder.ToString();
                if (LastError != 0)
                {
                    break;//循环结束。
                }
              
                // Advance the index before the checks below, so a key that fails the 123 test is
                // skipped on the next pass and not found again.
                a += 1;	//从下一个位置寻找。

                // Ini reads its HKey/LKey pair from key memory. If that read fails, the loop ends
                // and false is returned.
                if (this.F_ReadKey() == false)
                {
                    
                    break;
                }
                
                // Writes the decoded table into w_str_2. The next call uses it, so this step must
                // come first.
                LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2 ,KeyPath);
                if (LastError != 0)
                {
                    break;
                }
                
                // The outputs are passed as b, d, c, e. All four are tested for 123, so this order
                // does not change the check.
                LastError = CalculateEx_2(w_str_2, ref b, ref d, ref c, ref e, KeyPath, 16, 2000);          
                
                // The result of CalculateEx_2 is stored but only tested by the next while
                // condition. A nonzero value ends the loop even when the 123 test has just failed.
                if (b == 123 && d == 123 && c == 123 && e == 123) return true;
            }
            // Reached on every failure path: no further key, a failed memory read, a failed
            // decode, or a nonzero CalculateEx_2 result.
            System.Windows.Forms.MessageBox.Show("不存在对应的用户锁。请插入对应的用户锁。");
            return false;
        }
        #endregion

        #region //连接指定口令的加密锁
        public bool Ini_2(string HKey,string LKey)
        {
            // Ini_2 uses its own table, decoded with the pair the caller passed in, not the one in
            // key memory.
            byte[] w_str ={0x59,0x67,0x5F,0xEC,0xEB,0xDF,0xE2,0x0D,0xC1,0x26,0xC8,0xE3,0xC2,0xEC,0xDD,0x1C};
            byte[] w_str_2 = new byte[16];
            System.Text.StringBuilder KeyPathBuilder = new System.Text.StringBuilder("", 260);
            // The caller's pair is stored on this instance, so later helpers use it too. Unlike
            // Ini, F_ReadKey is never called here.
            E_Hkey = HKey;
            E_Lkey = LKey;
            LastError = 0;

            short a = 0; //位置
            short b = 0;
            short c = 0;
            short d = 0;
            short e = 0;

            while (LastError == 0)
            {
                
                // Same search as in Ini: each pass asks FindPort for the key at index a, and the
                // loop ends when FindPort returns nonzero.
                LastError = FindPort(a, KeyPathBuilder); //从第a位开始查找XX锁
                
                KeyPath = KeyPathBuilder.ToString();
                if (LastError != 0)
                {
                    break;//循环结束。
                }

                a += 1;	//从下一个位置寻找。

                // The decode runs with the caller-supplied pair, so a wrong pair gives a nonzero
                // result here or a failed 123 check below.
                LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
                if (LastError != 0)
                {
                    break;
                }
               
               
                // As in Ini, b..e carry over between passes, and the return value is only tested
                // by the while condition.
                LastError = CalculateEx_2(w_str_2, ref b, ref d, ref c, ref e, KeyPath, 16,2000);
                if (b == 123 && d == 123 && c == 123 && e == 123) return true;

            }
            // Shown for every failure, including a wrong caller pair.
            System.Windows.Forms.MessageBox.Show("不存在对应的用户锁。请插入对应的用户锁。");
            return false;
        }
        #endregion

        #region //字符连接

        public string Ystrcat(string s1, string s2)
        {
            // Each helper has its own 16-byte table, so a key pair that decodes one table does not
            // stand in for another.
            byte[] w_str ={0x32,0x50,0x0E,0xF7,0x6C,0xB3,0xCE,0x1D,0x1C,0x8C,0x59,0x93,0x96,0xA9,0xEF,0xEE};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            // Every operation below first decodes its own 16-byte table with the key pair. Without
            // a key present this fails, and the method returns its neutral value: "" here, 0 or
            // false elsewhere.
            if (LastError != 0) return "";

            LastError = 0;

            char[] a;	//存放s1的char类型
            char[] b;	//存放s2的char类型

            short c = 0;
            short d = 0;
            short e = 0;
            short f = 0;

            // Only the first two characters of each string are rewritten. Each one is split into a
            // high byte and a low byte; for example, 'A' (0x0041) gives c = 0 and d = 0x41.
            a = s1.ToCharArray();
            if (s1.Length > 0)
            {
                c=(short)(a[0] >> 8);
                d=(short)(a[0] & 255);
            }
            if (s1.Length > 1)
            {
                e=(short)(a[1] >> 8);
                f=(short)(a[1] & 255);
            }
               
                // The mixing below runs before info is checked. When info is nonzero the mixed
                // values are thrown away and null is returned, not "".
                int info = CalculateEx_2(w_str_2, ref c, ref d, ref e, ref f, KeyPath, 16, 2000);
                f = (byte)(f ^ 134);
                c = (byte)(c ^ e);
                f = (byte)(f ^ d);
                f = (byte)(f ^ c);
                d = (byte)(d ^ f);
                // This is a one-bit rotate left inside a byte. Example: 0x81 shifted left gives
                // 0x102, OR with 0x81 >> 7 = 1 gives 0x103, and the byte cast leaves 0x03.
                d = (byte)((d<<1)|(d>>7));
                // This is a one-bit rotate right inside a byte. Example: 0x03 gives 0x01 | 0x180 =
                // 0x181, and the cast leaves 0x81.
                f = (byte)((f>>1)|(f<<7));
                d = (byte)(d ^ 187);
              
                if (info != 0)
                {
                    LastError = info;
                    return null;
                }
                else
                {
                    if (s1.Length > 0)
                    {
                        // The character is rebuilt as (high << 8) | low. The high and low parts
                        // are bytes after the casts above, so the result fits in a char.
                        a[0] = (char)(c << 8);
                        a[0] = (char)(a[0] | d);
                    }
                    if (s1.Length > 1)
                    {
                        a[1] = (char)(e << 8);
                        a[1] = (char)(a[1] | f);
                    }
                    if (s1.Length > 0)
                    {
                        
                        // An empty s1 is left as it is. Characters after the second keep their
                        // original values.
                        s1 = new string(a);
                    }
                }
                // When s2 has only one character, e and f still hold the first string's mixed
                // values and go to the key as they are.
                b = s2.ToCharArray();
                if (s2.Length > 0)
                {
                    c=(short)(b[0] >> 8);
                    d=(short)(b[0] & 255);
                }
                if (s2.Length > 1)
                {
                    e=(short)(b[1] >> 8);
                    f=(short)(b[1] & 255);
                }

                // The second string goes through the same call and the same mixing as the first.
                // The final result is the two rewritten strings joined together.
                info = CalculateEx_2(w_str_2, ref c, ref d, ref e, ref f, KeyPath, 16, 2000);
                f = (byte)(f ^ 134);
                c = (byte)(c ^ e);
                f = (byte)(f ^ d);
                f = (byte)(f ^ c);
                d = (byte)(d ^ f);
                d = (byte)((d << 1) | (d >> 7));
                f = (byte)((f >> 1) | (f << 7));
                d = (byte)(d ^ 187);

                if (info != 0)
                {
                    LastError = info;
                    return null;
                }
                else
                {		
                    if (s2.Length > 0)
                    {
                        b[0] = (char)(c << 8);
                        b[0] = (char)(b[0] | d);
                    }
                    if (s2.Length > 1)
                    {
                        b[1] = (char)(e << 8);
                        b[1] = (char)(b[1] | f);
                    }
                    if (s2.Length > 0)
                    {
                        
                        s2 = new string(b);
                    }
                    // The result is the two rewritten strings joined together. It is null, not "",
                    // when either key call failed.
                    return s1 + s2;
                }
        }
        #endregion

        #region //字符串比较
        public int YCompareString(string s1, string s2)
        {
            byte[] w_str ={0x82,0x20,0x59,0xE7,0x23,0xCD,0xEC,0xDD,0xD6,0x16,0x65,0x75,0x6E,0xCE,0x12,0x6C};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return 0;
            LastError = 0;

            char[] a = null, b = null;

            short c = 0, d = 0, e = 0, f = 0;

            // Only the first character of each string takes part: c and d come from s1, and e and
            // f come from s2.
            a = s1.ToCharArray();
            b = s2.ToCharArray();
            if (s1.Length > 0)
            {
                c=(short)(a[0] >> 8);
                d=(short)(a[0] & 255);
            }
            if (s2.Length > 0)
            {
                e=(short)(b[0] >> 8);
                f=(short)(b[0] & 255);
            }
          
                int info = CalculateEx_2(w_str_2, ref c, ref d, ref e, ref f, KeyPath,16,2000);
                // This mixing sequence differs from the one in Ystrcat. The two helpers are not
                // interchangeable, even with the same key.
                e = (byte)(e ^ f);
                d = (byte)(d ^ 86);
                d = (byte)(d ^ 95);
                c = (byte)(c ^ 250);
                c = (byte)(c ^ e);
                d = (byte)((d << 1) | (d >> 7));
                d = (byte)((d << 1) | (d >> 7));
                e = (byte)(e ^ d);
                
                // Failure returns 0, the same value as equal strings, so callers must check
                // YGetLastError to tell them apart.
                if (info != 0)
                {
                    LastError = info;
                    return 0;
                }
                else
                {
                    if (s1.Length > 0)
                    {
                        a[0] = (char)(c << 8);
                        a[0] = (char)(a[0] | d);
                    }
                    if (s2.Length > 1)
                    {
                        b[0] = (char)(e << 8);
                        b[0] = (char)(b[0] | f);
                    }
                    if (s1.Length > 0)
                    {
                        
                        s1 = new string(a);
                    }
                    if (s2.Length > 0)
                    {
                        
                        s2 = new string(b);
                    }
                    // String.CompareTo uses the current culture. It returns a negative, zero or
                    // positive value, and the caller only sees its sign.
                    return s1.CompareTo(s2);
                }
        }
        #endregion

        #region //字符串复制
        public string Ystrcpy(string s1)
        {
            byte[] w_str ={0xFB,0x47,0x23,0x16,0xD7,0x3E,0x83,0x02,0x9D,0x07,0xC6,0xA3,0x0E,0x2C,0x2E,0x37};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return "";
            LastError = 0;

            char[] a;

            short b = 0;
            short c = 0;
            short d = 0;
            short e = 0;

            // Only the first two characters are split and sent to the key, in the order high then
            // low byte of each.
            a = s1.ToCharArray();
            if (s1.Length > 0)
            {
                b=(short)(a[0] >> 8);
                c=(short)(a[0] & 255);
            }
            if (s1.Length > 1)
            {
                d=(short)(a[1] >> 8);
                e=(short)(a[1] & 255);
            }
            
                // Inputs b, c, d, e are the high and low bytes of characters 0 and 1.
                int info = CalculateEx_2(w_str_2, ref b, ref c, ref d, ref e, KeyPath,16,2000);
                c = (byte)((c << 1) | (c >> 7));
                c = (byte)(c ^ b);
                e = (byte)(e ^ 96);
                b = (byte)(b ^ 177);
                b = (byte)(b ^ e);
                e = (byte)(e ^ 205);
                c = (byte)(c ^ d);
                e = (byte)((e >> 1) | (e << 7));

                if (info != 0)
                {
                    LastError = info;
                    return null;
                }
                else
                {
                    if (s1.Length > 0)
                    {
                        a[0] = (char)(b << 8);
                        a[0] = (char)(a[0] | c);
                    }
                    if (s1.Length > 1)
                    {
                        a[1] = (char)(d << 8);
                        a[1] = (char)(a[1] | e);
                    }
                    if (s1.Length > 0)
                    {
                        
                        s1 = new string(a);
                    }
                    // Returns a copy with the first two characters rewritten. null means the key
                    // call failed and LastError holds its code.
                    return s1;
                }
        }

        #endregion

        #region //YAdd加法
        public long YAdd(long a, long b)
        {
            byte[] w_str ={0x32,0xEA,0x32,0xF9,0x69,0xC5,0xFA,0xEF,0x2F,0x66,0xA9,0xA2,0x89,0xDD,0x7A,0x98};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return 0;
            LastError = 0;

            bool n_negative = false;

            // Only a same-sign, nonzero pair goes through the key. A zero or mixed-sign pair is
            // added directly with no key call.
            if (a > 0 && b > 0 || a < 0 && b < 0)
            {
                // Two negatives are made positive here, and the sum is negated again at the end.
                // Example: -5 and -7 are worked as 5 and 7.
                if (a < 0 && b < 0)
                {
                    a = -a;
                    b = -b;
                    n_negative = true;
                }
                // c is a mod 120 (for example, a = 250 gives c = 10 and leaves a = 240). Only this
                // remainder goes to the key, and the key's result is added back to the stripped a
                // and b.
                short c = (short)(a - (a / 120) * 120);
                // Example: b = 130 gives d = 10 and leaves b = 120. d goes to the key as its
                // second input.
                short d = (short)(b - (b / 120) * 120);
                a -= c;
                b -= d;

                short e = 0, f = 0;
                // A new Random is created on each call, so e and f change from call to call.
                Random ran = new Random();

                // Random.Next(0, 255) returns 0..254, never 255. These values only fill spare key
                // inputs.
                e = (short)(ran.Next(0, 255));
                f = (short)(ran.Next(0, 255));

                // c is scrambled before the key call. The two XORs after the call turn the key's
                // output back into the remainder that is added in.
                c = (byte)((c << 1) | (c >> 7));
                c = (byte)(c ^ f);
                c = (byte)(c ^ 145);
                c = (byte)((c >> 1) | (c << 7));
                c = (byte)(c ^ 146);
                int info = CalculateEx_2(w_str_2, ref c, ref d, ref e, ref f, KeyPath, 16,2000);
                c = (byte)(c ^ 139);
                c = (byte)(c ^ 83);
                // A failed key call is only recorded. The sum is still returned, built from
                // whatever c holds.
                if (info != 0)
                {
                    LastError = info;
                }
                if (n_negative)
                    return -(c + a + b);
                else
                    return c + a + b;
            }
            else
                return a + b;

        }
        #endregion

        #region //YSetValue举例，赋值
        public long YSetValue(long a)
        {
            byte[] w_str ={0xF1,0x41,0x1E,0x7D,0x9A,0x26,0x72,0xBC,0x3F,0x7C,0xE4,0x40,0xAE,0x42,0xC5,0xAE};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return 0;
            LastError = 0;

            bool n_negative = false;

            if (a < 0)
            {
                a = -a;
                n_negative = true;
            }
            // b is the low byte of |a|. Example: a = 1000 gives b = 232 (1000 - 3 * 256) and
            // leaves a = 768.
            short b = (short)(a - (a / 256) * 256);
            a -= b;
            short c = 0, d = 0, e = 0;
            int info;
            Random ran = new Random();
            c = (short)(ran.Next(0, 255));
            d = (short)(ran.Next(0, 255));
            e = (short)(ran.Next(0, 255));
            // b is sent first. The three random values only fill the remaining key inputs.
            info = CalculateEx_2(w_str_2, ref b, ref c, ref d, ref e, KeyPath,16,2000);

            short y = d;
            short x = e;

            y = (byte)(y ^ b);
            x = (byte)(x ^ 83);
            y = (byte)(y ^ 78);
            // b is rotated right and XORed after the key call, and this result is added back to
            // the stripped a.
            b = (byte)((b >> 1) | (b << 7));
            y = (byte)((y >> 1) | (y << 7));
            y = (byte)((y >> 1) | (y << 7));
            b = (byte)(b ^ 166);
            y = (byte)((y >> 1) | (y << 7));

            // Unlike YAdd, a failed key call here returns 0 rather than a computed value.
            if (info != 0)
            {
                LastError = info;
                return 0;
            }
            else
            {
                if (n_negative)
                    return -(b + a);
                else
                    return b + a;
            }
        }
        #endregion

        #region //YDivide除法
        public long YDivide(long a, long b)
        {
            byte[] w_str ={0xF4,0x00,0xF6,0xC5,0x1F,0xFA,0x1F,0x7A,0x2F,0x53,0x5A,0x9C,0x89,0x3E,0x53,0x04};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return 0;
            LastError = 0;

            // Only same-sign, nonzero pairs use the key path. Otherwise a / b is returned
            // directly, so b = 0 throws DivideByZeroException there.
            if (a > 0 && b > 0 || a < 0 && b < 0)
            {
                a = System.Math.Abs(a);
                b = System.Math.Abs(b);

                // (|a| + |b|) / |b| equals the quotient plus one. Example: 7 and 2 give 4. b is
                // then set to 1.
                a = (a + b) / b;
                b = 1;

                bool add;

                // c is the low byte of the quotient plus one. Example: 7 and 2 give a = 4, so c =
                // 4 and a = 0.
                short c = (short)(a - (a / 256) * 256);
                a -= c;

                short d;
                int info;
                short e = 0, f = 0;
                Random ran = new Random();

                e = (short)(ran.Next(0, 255));
                f = (short)(ran.Next(0, 255));
                // The branch depends on whether the low byte c is greater than 1. The first branch
                // adds the key result back, and the second subtracts it. Both results are clamped
                // so they never go below 0.
                if (c > b)
                {
                    // d starts at 1 (the current b), so the key receives the rotated c and 1 as
                    // its first two inputs.
                    d = (short)b;
                    c = (byte)((c >> 1) | (c << 7));
                    info = CalculateEx_2(w_str_2, ref c, ref d, ref e, ref f, KeyPath, 16,2000);
                    c = (byte)((c >> 1) | (c << 7));
                    c = (byte)(c ^ 106);
                    c = (byte)((c << 1) | (c >> 7));
                    c = (byte)((c << 1) | (c >> 7));         
                    c = (byte)(c ^ f);         
                    c = (byte)(c ^ d);
                    add = true;
                }
                else
                {
                    // When c is 0 or 1, c and b swap, so the key receives the rotated 1 as its
                    // first input and b keeps the low byte.
                    d = (short)b;
                    b = c;
                    c = d;
                    c = (byte)((c >> 1) | (c << 7));
                    info = CalculateEx_2(w_str_2, ref c, ref d, ref e, ref f, KeyPath, 16,2000);
                    c = (byte)((c >> 1) | (c << 7));
                    c = (byte)(c ^ 106);
                    c = (byte)((c << 1) | (c >> 7));
                    c = (byte)((c << 1) | (c >> 7));
                    c = (byte)(c ^ f);
                    c = (byte)(c ^ d);
                    add = false;
                }
                b = d;
                // As in YAdd, a failed key call is only recorded, and the clamped result is still
                // returned.
                if (info != 0)
                {
                    LastError = info;
                }
                if (add)
                {
                    
                    if (a + c < 0)
                        return 0;
                    return a + c;
                }
                else
                {
                  
                    if (a - c < 0)
                        return 0;
                    return a - c;
                }
            }
            else
                return a / b;
        }
        #endregion

        #region //YMultiply 乘法
        public long YMultiply(long a, long b)
        {
            byte[] w_str ={0xF8,0x7C,0x1F,0xF1,0xCD,0x6E,0x78,0xDA,0x93,0xC9,0x25,0x61,0x0E,0x29,0x69,0xA3};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return 0;
            LastError = 0;


            // A zero or mixed-sign pair is multiplied directly. A same-sign pair is worked with
            // absolute values, so the key path always returns a non-negative product.
            if (a > 0 && b > 0 || a < 0 && b < 0)
            {

                a = System.Math.Abs(a);
                b = System.Math.Abs(b);
                
                long ab;
                // ab keeps |a|. a becomes a * (b - 1) and b becomes the original a, so a + b
                // equals the product. Example: 6 and 4 give a = 18 and b = 6, which total 24.
                ab = a;

                a=a*(b-1);
                b = ab;

                // Both parts are split into a remainder mod 120 and the rest. Example: a = 18
                // gives c = 18 and a = 0. Only c is scrambled and passed through the key.
                short c = (short)(a - (a / 120) * 120);
                short d = (short)(b - (b / 120) * 120);
                a -= c;
                b -= d;

                int info;

                short e = 0, f = 0;
                Random ran = new Random();

                e = (short)(ran.Next(0, 255));
                f = (short)(ran.Next(0, 255));
                
                c = (byte)(c ^ 212);
                c = (byte)((c << 1) | (c >> 7));
                c = (byte)((c << 1) | (c >> 7));
                c = (byte)(c ^ 68);
                info = CalculateEx_2(w_str_2, ref c, ref d, ref e, ref f, KeyPath, 16,2000);
                c = (byte)((c << 1) | (c >> 7));
                c = (byte)((c << 1) | (c >> 7));
                c = (byte)(c ^ 88);
                if (info != 0)
                {
                    LastError = info;
                }


                // The key-processed c replaces the remainder of a, while the remainder d of b is
                // not added back.
                return c + a + b;
            }
            else
                return a * b;
        }
        #endregion

        #region //YDecrease 减法
        public long YDecrease(long a, long b)
        {
            byte[] w_str ={0x7F,0xDD,0x56,0x8F,0x7A,0xA0,0x34,0xB4,0x9D,0x67,0xAE,0xE1,0x21,0x42,0x1C,0xDE};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return 0;
            LastError = 0;

            bool n_negative,add;
            n_negative=false;


            // Only same-sign, nonzero pairs use the key. Two negatives are made positive, and the
            // result is negated at the end.
            if (a > 0 && b > 0 || a < 0 && b < 0)
            {
                if (a < 0 && b < 0)
                {
                    a = -a;
                    b = -b;
                    n_negative = true;
                }
                // d and e are the low bytes of a and b. Example: 300 and 10 give d = 44 with a =
                // 256, and e = 10 with b = 0.
                short d = (short)(a - (a / 256) * 256);
                short e = (short)(b - (b / 256) * 256);
                a -= d;
                b -= e;
                int info;

                short f = 0, g = 0;
                Random ran = new Random();

                f = (short)(ran.Next(0, 255));
                g = (short)(ran.Next(0, 255));

                // The larger low byte always goes to the key first. add records whether the key
                // result is added back or subtracted.
                if (d > e)
                {
                    info = CalculateEx_2(w_str_2, ref d, ref e, ref f, ref g, KeyPath,16,2000);
                    d = (byte)((d >> 1) | (d << 7));
                    d = (byte)((d >> 1) | (d << 7));
                    d = (byte)((d >> 1) | (d << 7));
                    d = (byte)(d ^ f);
                    d = (byte)(d ^ 189);
                    d = (byte)(d ^ g);
                    d = (byte)(d ^ 168);
                    add = true;
                }
                else
                {
                    // The remainders swap here, so the larger one becomes d before the call.
                    short z=e;
                    e=d;
                    d = z;
                    info = CalculateEx_2(w_str_2, ref d, ref e, ref f, ref g, KeyPath, 16,2000);
                    d = (byte)((d >> 1) | (d << 7));
                    d = (byte)((d >> 1) | (d << 7));
                    d = (byte)((d >> 1) | (d << 7));
                    d = (byte)(d ^ f);
                    d = (byte)(d ^ 189);
                    d = (byte)(d ^ g);
                    d = (byte)(d ^ 168);
                    add = false;
                }
                if (info != 0)
                {
                    LastError = info;
                }
                // Example continued: with d = 44 greater than e = 10, the result is 256 - 0 plus
                // the key-mixed d.
                if (add)
                {
                    if (n_negative) 
                        return -(a - b + d);
                    else
                         return a - b + d;
                }
                else
                {
                  
                    if (n_negative) 
                        return -(a - b - d);
                    else 
                        return a - b - d;
                }
            }
            else
                return a - b;
        }
        #endregion

        #region //compare 大小比较
        public bool compare(long p1, long p2, string exp)
        {
            byte[] w_str ={0x41,0xD1,0x74,0xEF,0x4C,0xFE,0x0B,0xE8,0x3C,0x9E,0x58,0x32,0xDB,0xEE,0x4A,0xAC};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return false;

            // Only a same-sign, nonzero p1 and p2 pair rewrites p1 through the key, while p2 is
            // only made absolute. Other pairs are compared as given.
            if (p1 > 0 && p2 > 0 || p1 < 0 && p2 < 0)
            {
                p1 = System.Math.Abs(p1);
                p2 = System.Math.Abs(p2);

                int info;
                // Takes the four low bytes of p1. Example: 0x01020304 gives a = 4, b = 3, c = 2
                // and d = 1.
                short a = (byte)p1;
                short b = (byte)(p1 >> 8);
                short c = (byte)(p1 >> 16);
                short d = (byte)(p1 >> 24);
                // Unlike the arithmetic helpers, a failed key call here returns false at once.
                info = CalculateEx_2(w_str_2, ref a, ref b, ref c, ref d, KeyPath, 16,2000);
                if (info != 0)
                {
                    LastError = info;
                    return false;
                }
                
                long param1, param2, param3, param4;

		        param1 = a;
		        param2 = b;
		        param3 = c;
		        param4 = d;

		        // The mixing works on the key's outputs, and each step is cast back to a byte.
		        param2 = (byte)((param2>>1) | (param2<<7));
		        param4 = (byte)(param4 ^ 154);
		        param4 = (byte)(param4 ^ param3);
		        param1 = (byte)(param1 ^ param4);
		        param2 = (byte)(param2 ^ 63);
		        param4 = (byte)(param4 ^ 189);
		        param3 = (byte)((param3 >>1) | (param3 <<7));
		        param4 = (byte)(param4 ^ 168);
                
               // The four bytes are recombined little-endian, so p1 keeps only 32 bits after this
               // step.
               p1 = param1 | (param2<<8) | (param3<<16) | (param4<<24) ;
            }
            // exp must be exactly ">", "<" or "=". Any other string, including null, falls through
            // to the -3 error.
            if (exp == ">")
            {
                return p1 > p2;
            }
            else
                if (exp == "<")
                {
                    return p1 < p2;
                }
                else
                    if (exp == "=")
                    {
                        return p1 == p2;
                    }
                    else
                    {
                        LastError = -3;
                        return false;
                    }

        }
        #endregion

        #region //CheckKey
        public bool CheckKey()
        {
            byte[] w_str ={0xE7,0x64,0x8E,0x57,0x9F,0x42,0xBA,0x18,0x33,0x8D,0xCF,0x5F,0xEE,0x15,0x56,0x48};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return false;

            short a, b, c, d, v, x, y, z;
            Random ran = new Random();

            // Each chained assignment gives the key copy (v..z) and the local copy (a..d) the same
            // random value.
            v=a = (short)(ran.Next(0, 255));
            x=b = (short)(ran.Next(0, 255));
            y=c = (short)(ran.Next(0, 255));
            z=d = (short)(ran.Next(0, 255));
            
            // Only v..z are sent to the key, so a..d still hold the original random inputs for the
            // local mixing.
            LastError = CalculateEx_2(w_str_2, ref v, ref x, ref y, ref z, KeyPath,16,2000);
            if (LastError != 0) return false;
            
            // The local mixing of a..d must produce exactly what the key returned for all four
            // values, or the check fails.
            d = (byte)(d ^ c);
            b = (byte)(b ^ 18);
            a = (byte)(a ^ d);
            d = (byte)((d << 1) | (d >> 7));
            c = (byte)(c ^ a);
            d = (byte)(d ^ b);
            d = (byte)((d>>1) | (d<<7));
            d = (byte)(d ^ 141);

            // v, x, y and z hold the key's outputs, while a..d hold the locally mixed copies of
            // the same random inputs.
            if (a == v && b == x && c == y && d == z) return true;
            else return false;
        }
        #endregion

        #region //逻辑或
        public bool Yor(bool a, bool b)
        {
            byte[] w_str ={0x09,0x56,0xB8,0x98,0xE9,0x5C,0xC5,0x63,0x7F,0xDA,0xAD,0x49,0x12,0xAD,0xE7,0xC2};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return false;
            LastError = 0;

            
            // The two bools become 1 or 0 before mixing.
            short aa;
            if (a)
                aa = 1;
            else
                aa = 0;

            short bb;
            if (b)
                bb = 1;
            else
                bb = 0;
            
            int info;
            short x = 0, y = 0;
            Random ran = new Random();

            x = (short)(ran.Next(0, 255));
            y = (short)(ran.Next(0, 255));

            // aa is mixed with y and bb before the key call. bb, x and y are also passed by ref,
            // so the key may change them.
            aa = (byte)(aa ^ y);
            aa = (byte)((aa << 1) | (aa >> 7));
            aa = (byte)(aa ^ bb);
            info = CalculateEx_2(w_str_2, ref aa, ref bb, ref x, ref y, KeyPath,16,2000);
            aa = (byte)((aa >> 1) | (aa << 7));
            aa = (byte)(aa ^ 126);
            aa = (byte)(aa ^ 125);
            aa = (byte)((aa << 1) | (aa >> 7));

            // A failed key call is only recorded, and the result is still taken from aa.
            if (info != 0)
            {
                LastError = info;
            }

            // True only when the final aa is exactly 1. Any other byte value gives false.
            if (aa == 1)
                return true;
            else
                return false;
        }

        public bool YAnd(bool a, bool b)
        {
            byte[] w_str ={0x91,0xC9,0x3C,0x70,0x1A,0x28,0xB0,0xB8,0xE9,0xD3,0x14,0x68,0x8C,0xD3,0x16,0x22};
            byte[] w_str_2 = new byte[16];
            LastError = E_Dec_6(E_Hkey, E_Lkey, w_str, w_str_2, KeyPath);
            if (LastError != 0) return false;
            LastError = 0;

            short aa;
            if (a) aa = 1;
            else aa = 0;

            short bb;
            if (b) bb = 1;
            else bb = 0;

            int info;
            short x = 0, y = 0;
            Random ran = new Random();

            x = (short)(ran.Next(0, 255));
            y = (short)(ran.Next(0, 255));

            // aa is mixed with a constant, bb and the random x, then rotated right three times
            // before the key call.
            aa = (byte)(aa ^ 129);
            aa = (byte)(aa ^ bb);
            aa = (byte)(aa ^ x);
            aa = (byte)((aa >> 1) | (aa << 7));
            aa = (byte)((aa >> 1) | (aa << 7));
            aa = (byte)((aa >> 1) | (aa << 7));
            // The key's aa output is rotated right once more, and that value decides the result.
            info = CalculateEx_2(w_str_2, ref aa, ref bb, ref x, ref y, KeyPath,16,2000);
            aa = (byte)((aa >> 1) | (aa << 7));

            // As in Yor, a failed key call is stored in LastError but does not change how the
            // result is computed.
            if (info != 0)
            {
                LastError = info;
            }

            // True only when the final aa is exactly 1, so a failed or mismatched key normally
            // yields false.
            if (aa == 1)
                return true;
            else
                return false;
        }
        #endregion
    } 
}
