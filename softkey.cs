/*
 * Wraps native functions from My3l_ex.dll that find and talk to an external hardware key, and
 * builds arithmetic, string and logic helpers whose results pass through that key. Ini or Ini_2
 * must run first. It walks device indexes with FindPort, stores the device path in the static
 * KeyPath, obtains the strings E_Hkey and E_Lkey, and accepts a device only when a test
 * computation returns 123 in all four values. Each helper then decodes its own 16-byte table with
 * E_Dec_6 using those strings and that path, sends four short values through CalculateEx_2, and
 * recombines them with local byte rotations and XORs. Errors go into the static LastError, read
 * through YGetLastError; when E_Dec_6 fails, each helper returns 0, false or an empty string
 * instead of throwing.
 */
using System.Runtime.InteropServices;
using System;
using System.Text;
using System.Windows.Forms;
/// <summary>
/// KeyPath and LastError are static, so all instances share the device chosen by the latest Ini or
/// Ini_2 call, while E_Hkey and E_Lkey belong to each instance.
/// </summary>
public class softkey
{
    /// <summary>
    /// These declarations set no CharSet, so string and StringBuilder arguments use the default
    /// ANSI marshalling, and the native side fills each StringBuilder up to its capacity.
    /// </summary>
    [DllImport("My3l_ex.dll")]
    public static extern int FindPort_3(string filename, int start, StringBuilder OutKeyPath);

    [DllImport("My3l_ex.dll")]
    public static extern int FindPort_4(string filename, int start, string HKey, string LKey, StringBuilder OutKeyPath);

    [DllImport("My3l_ex.dll")]
    public static extern int Cal_2(string filename, int start, int pos, ref short a, ref short b, ref short c, ref short d, string KeyPath_2, int cycle);

    [DllImport("My3l_ex.dll")]
    public static extern int CalculateEx_3(string filename, int start, int pos, ref short a, ref short b, ref short c, ref short d, string KeyPath_2, int cycle);

    [DllImport("My3l_ex.dll")]
    public static extern int E_Ex_3(string HKey, string LKey, string filename, string filename_lll, string KeyPath_2);

    [DllImport("My3l_ex.dll")]
    public static extern int GetIDVersionEx(ref int ID, ref short version, string KeyPah);

    /// <summary>
    /// F_ReadKey reads one byte per address into OutData and treats any nonzero return as failure.
    /// </summary>
    [DllImport("My3l_ex.dll")]
    public static extern int YReadEx(int Address, ref byte OutData, string KeyPah);

    [DllImport("My3l_ex.dll")]
    public static extern int YWriteEx(Byte OutData, int Address, string KeyPah);

    [DllImport("My3l_ex.dll")]
    public static extern int ReadString([In, Out]byte[] OutString, int Address, int vlen, string KeyPah);

    /// <summary>
    /// Ini and Ini_2 call this with an increasing start index; a nonzero return ends their search,
    /// and OutKeyPath receives the path passed as KeyPah to the later calls.
    /// </summary>
    [DllImport("My3l_ex.dll")]
    public static extern int FindPort(int start, StringBuilder OutKeyPath);

    [DllImport("My3l_ex.dll")]
    public static extern int WriteString(string OutString, int Address, string KeyPah);

    /// <summary>
    /// Every helper passes its own 16-byte table as array_ele and a fresh 16-byte out_array;
    /// out_array then becomes the input to CalculateEx_2, and a nonzero return is kept as the error
    /// code.
    /// </summary>
    [DllImport("My3l_ex.dll")]
    public static extern int E_Dec_6(string HKey, string LKey, byte[] array_ele2, [In, Out]byte[] out_array, string KeyPah);

    /// <summary>
    /// The four shorts go in and come back by reference. Callers always pass mylen 16 and cycle
    /// 2000 and treat a nonzero return as an error code.
    /// </summary>
    [DllImport("My3l_ex.dll")]
    public static extern int CalculateEx_2(byte[] array_ele, ref short a, ref short b, ref short c, ref short d, string KeyPath_2, int mylen, int cycle);

    /// <summary>
    /// 0 means success; otherwise it holds a native error code, or -3 set by compare for an unknown
    /// operator.
    /// </summary>
    private static long LastError;
    /// <summary>
    /// Set on every pass of the Ini and Ini_2 loops, so after a failed search it holds whatever
    /// FindPort wrote last.
    /// </summary>
    private static string KeyPath;
    /// <summary>
    /// Built by F_ReadKey or supplied to Ini_2 together with E_Lkey; both are passed to every
    /// E_Dec_6 call.
    /// </summary>
    private string E_Hkey;
    private string E_Lkey;

    public softkey()
    {
        // LastError is static, so constructing any instance clears the error for all instances.
        LastError = 0;
    }

    public long YGetLastError() { return LastError; }

    /// <summary>
    /// Returns false as soon as one read fails, which can leave either key string only partly
    /// built.
    /// </summary>
    public bool F_ReadKey()
    {
        Byte my_id = 0;
        // Addresses 0 to 3 form E_Hkey.
        for (int i = 0; i < 4; i++)
        {
            if (YReadEx(i, ref my_id, KeyPath) != 0) return false;
            // Each byte becomes two uppercase hex digits placed in front, so the byte from address
            // 3 ends up first: bytes 12, 34, 56, 78 (hex) at addresses 0 to 3 give "78563412".
            E_Hkey = my_id.ToString("X2") + E_Hkey;
        }
        // Addresses 4 to 7 form E_Lkey in the same reversed order.
        for (int i = 4; i < 8; i++)
        {
            if (YReadEx(i, ref my_id, KeyPath) != 0) return false;
            E_Lkey = my_id.ToString("X2") + E_Lkey;
        }
        return true;
    }

    public bool Ini()
    {
        // This table is only ever passed to E_Dec_6; its decoded output drives the 123 acceptance
        // test below.
        byte[] array_ele = { 98, 108, 105, 19, 24, 73, 23, 61, 6, 21, 25, 11, 132, 192, 231, 129 };
        byte[] out_array = new byte[16];
        // A capacity of 260 bounds the path FindPort can write.
        StringBuilder buffer = new StringBuilder("", 260);
        LastError = 0;
        short i = 0;
        short a = 0, b = 0, c = 0, d = 0;
        // The loop repeats only while the last native call returned 0, so a device that decodes
        // but fails the 123 test moves the search on to the next index.
        while (LastError == 0)
        {
            // A nonzero return means there is no device at index i, or an error, and ends the
            // search.
            LastError = FindPort(i, buffer);
            KeyPath = buffer.ToString();
            if (LastError != 0)
            {
                break;
            }
            i++;
            // A failed key read ends the search even though LastError is still 0, so callers see
            // false with no error code.
            if (!F_ReadKey())
            {
                break;
            }
            LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
            if (LastError != 0)
            {
                break;
            }
            // A nonzero result here ends the loop at the next condition check, even before any
            // later device is tried.
            LastError = CalculateEx_2(out_array, ref a, ref b, ref c, ref d, KeyPath, 16, 2000);
            // Accepts the device only if all four outputs equal 123, leaving KeyPath, E_Hkey and
            // E_Lkey set for the helpers.
            if (a == 123 && b == 123 && c == 123 && d == 123)
                return true;
        }
        // Shown on every failure path; the text says the matching user key is not present and asks
        // for it to be inserted.
        MessageBox.Show("不存在对应的用户锁。请插入对应的用户锁。");
        return false;
    }
    /// <summary>
    /// Same search as Ini, but the caller supplies both key strings, so addresses 0 to 7 are never
    /// read.
    /// </summary>
    public bool Ini_2(string HKey, string LKey)
    {
        byte[] array_ele = { 98, 108, 105, 19, 24, 73, 23, 61, 6, 21, 25, 11, 132, 192, 231, 129 };
        byte[] out_array = new byte[16];
        StringBuilder buffer = new StringBuilder("", 260);
        E_Hkey = HKey;
        E_Lkey = LKey;
        LastError = 0;
        short i = 0;
        short a = 0, b = 0, c = 0, d = 0;
        while (LastError == 0)
        {
            LastError = FindPort(i, buffer);
            KeyPath = buffer.ToString();
            if (LastError != 0)
            {
                break;
            }
            i++;
            LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
            if (LastError != 0)
            {
                break;
            }
            LastError = CalculateEx_2(out_array, ref a, ref b, ref c, ref d, KeyPath, 16, 2000);
            if (a == 123 && b == 123 && c == 123 && d == 123)
                return true;
        }
        MessageBox.Show("不存在对应的用户锁。请插入对应的用户锁。");
        return false;
    }
    //Ystrcat 字符串连接函数。
    //s1 String 类型，被连接的字符串。
    //s2 String 类型，被连接的字符串。
    //返回值 String 类型，连接后的字符串。
    public string Ystrcat(String s1, String s2)
    {
        byte[] array_ele = { 5, 58, 31, 241, 202, 202, 120, 36, 88, 113, 84, 8, 133, 89, 128, 19 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        // Returns an empty string on decode failure while LastError holds the code.
        if (LastError != 0) return "";
        LastError = 0;
        short a = 0, b = 0, c = 0, d = 0;
        char[] dst1;
        char[] dst2;
        dst1 = s1.ToCharArray();
        // Each of the first two characters is split into a high byte and a low byte; for example
        // 'A' (0x0041) gives a = 0 and b = 0x41. Values for missing characters stay 0.
        if (s1.Length > 0) { a = (byte)(dst1[0] >> 8); b = (byte)(dst1[0] & 0xFF); }
        if (s1.Length > 1) { c = (byte)(dst1[1] >> 8); d = (byte)(dst1[1] & 0xFF); }
        LastError = CalculateEx_2(out_array, ref a, ref b, ref c, ref d, KeyPath, 16, 2000);
        // (byte)((x >> 1) | (x << 7)) is an 8-bit rotate right by one because the cast keeps the
        // low 8 bits: 0x03 becomes 0x81. The mirrored form rotates left. The error check at the
        // end returns null, not the empty string used above.
        d = (byte)(d ^ b); a = (byte)(((a >> 1) | (a << 7))); a = (byte)(((a >> 1) | (a << 7))); b = (byte)(b ^ c); a = (byte)(a ^ 44); a = (byte)(((a << 1) | (a >> 7))); a = (byte)(((a << 1) | (a >> 7))); c = (byte)(c ^ a); if (LastError != 0)
        {
            return null;
        }
        // Only the first two characters are rebuilt from the four bytes; the rest of the string is
        // unchanged.
        if (s1.Length > 0) { dst1[0] = (char)(a << 8); dst1[0] = (char)(dst1[0] | b); }
        if (s1.Length > 1) { dst1[1] = (char)(c << 8); dst1[1] = (char)(dst1[1] | d); }

        if (s1.Length > 0) s1 = new String(dst1);
        // When s2 has fewer than two characters, the values it does not overwrite keep those left
        // over from processing s1.
        dst2 = s2.ToCharArray();
        if (s2.Length > 0) { a = (byte)(dst2[0] >> 8); b = (byte)(dst2[0] & 0xFF); }
        if (s2.Length > 1) { c = (byte)(dst2[1] >> 8); d = (byte)(dst2[1] & 0xFF); }
        LastError = CalculateEx_2(out_array, ref a, ref b, ref c, ref d, KeyPath, 16, 2000);
        d = (byte)(d ^ b); a = (byte)(((a >> 1) | (a << 7))); a = (byte)(((a >> 1) | (a << 7))); b = (byte)(b ^ c); a = (byte)(a ^ 44); a = (byte)(((a << 1) | (a >> 7))); a = (byte)(((a << 1) | (a >> 7))); c = (byte)(c ^ a); if (LastError != 0)
        {
            return null;
        }
        if (s2.Length > 0) { dst2[0] = (char)(a << 8); dst2[0] = (char)(dst2[0] | b); }
        if (s2.Length > 1) { dst2[1] = (char)(c << 8); dst2[1] = (char)(dst2[1] | d); }

        if (s2.Length > 0) s2 = new String(dst2);
        // The processed halves are joined with ordinary string concatenation.
        return s1 + s2;
    }
    // YcompareString 字符串比较函数。
    // s1 String 类型，比较的字符串。
	// s2 String 类型，比较的字符串。
	// 返回值 0，s1 等于 s2；小于 0，s1 小于 s2；大于 0，s2 小于 s1	。     
    public int YCompareString(string s1, string s2)
    {
        byte[] array_ele = { 128, 21, 78, 148, 164, 16, 40, 101, 217, 213, 135, 228, 36, 231, 15, 54 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        // Returns 0 on failure, the same value that means equal, so callers must check
        // YGetLastError to tell them apart.
        if (LastError != 0) return 0;
        LastError = 0;
        short a = 0, b = 0, c = 0, d = 0;
        char[] dst1, dst2;
        dst1 = s1.ToCharArray();
        dst2 = s2.ToCharArray();
        // Only the first character of each string is sent: s1's goes into a and b, s2's into c and
        // d.
        if (s1.Length > 0) { a = (byte)(dst1[0] >> 8); b = (byte)(dst1[0] & 0xFF); }
        if (s2.Length > 0) { c = (byte)(dst2[0] >> 8); d = (byte)(dst2[0] & 0xFF); }
        LastError = CalculateEx_2(out_array, ref a, ref b, ref c, ref d, KeyPath, 16, 2000);
        c = (byte)(c ^ 233); a = (byte)(a ^ b); d = (byte)(((d << 1) | (d >> 7))); b = (byte)(((b << 1) | (b >> 7))); c = (byte)(c ^ d); a = (byte)(a ^ 111); a = (byte)(((a << 1) | (a >> 7))); a = (byte)(a ^ d); if (LastError != 0)
        {
            return 0;
        }
        if (s1.Length > 0) { dst1[0] = (char)(a << 8); dst1[0] = (char)(dst1[0] | b); }
        if (s2.Length > 1) { dst2[0] = (char)(c << 8); dst2[0] = (char)(dst2[0] | d); }

        if (s1.Length > 0) s1 = new String(dst1);
        if (s2.Length > 0) s2 = new String(dst2);
        // The culture-sensitive result of string.CompareTo is returned as is, so only its sign
        // carries meaning.
        return s1.CompareTo(s2);
    }
    // YstrCpy 字符串拷贝函数。
    // s1 String 类型，源字符串。
	// 返回值 String 类型，拷贝后的字符串。  
    public string Ystrcpy(String s1)
    {
        byte[] array_ele = { 177, 10, 167, 49, 57, 59, 196, 20, 244, 74, 205, 26, 211, 88, 212, 60 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return "";
        LastError = 0;
        short a = 0, b = 0, c = 0, d = 0;
        char[] dst1;
        dst1 = s1.ToCharArray();
        if (s1.Length > 0) { a = (byte)(dst1[0] >> 8); b = (byte)(dst1[0] & 0xFF); }
        if (s1.Length > 1) { c = (byte)(dst1[1] >> 8); d = (byte)(dst1[1] & 0xFF); }
        LastError = CalculateEx_2(out_array, ref a, ref b, ref c, ref d, KeyPath, 16, 2000);
        // Byte mixing is done after the key call. A failed call returns null, while a failed
        // decode above returns an empty string.
        b = (byte)(b ^ d); a = (byte)(a ^ d); a = (byte)(a ^ 23); a = (byte)(a ^ 223); c = (byte)(((c >> 1) | (c << 7))); b = (byte)(b ^ c); a = (byte)(((a << 1) | (a >> 7))); a = (byte)(a ^ 156); if (LastError != 0)
        {
            return null;
        }
        // As in Ystrcat, only the first two characters are rebuilt.
        if (s1.Length > 0) { dst1[0] = (char)(a << 8); dst1[0] = (char)(dst1[0] | b); }
        if (s1.Length > 1) { dst1[1] = (char)(c << 8); dst1[1] = (char)(dst1[1] | d); }
        if (s1.Length > 0) s1 = new String(dst1);
        return s1;
    }
    //YAdd 加法运算函数。
    // a long 类型，被加数。
　　// b long 类型，加数。
　　// 返回值 long 类型，运算结果为 a+b	。	 
    public long YAdd(long a, long b)
    {
        byte[] array_ele = { 238, 28, 111, 54, 126, 209, 89, 85, 229, 116, 180, 49, 32, 205, 59, 110 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return 0;
        LastError = 0;
        bool n_negative = false;
        // Only two non-zero operands of the same sign go through the key. Mixed signs or a zero
        // take the plain a + b path.
        if ((a > 0 && b > 0) || (a < 0 && b < 0))
        {
            // Two negatives are handled as positives and the sign is put back on return.
            if (a < 0 && b < 0) { a = -a; b = -b; n_negative = true; }
            // Gives a mod 120 for non-negative a: for a = 250, ja = 250 - 240 = 10, and a becomes
            // 240.
            short ja = (short)((a) - (((a) / 120) * 120));
            short jb = (short)((b) - (((b) / 120) * 120));
            a -= ja; b -= jb;

            int result;
            short a1 = 0, b1 = 0;
            // A new Random is made per call; Next(0, 255) yields 0 to 254.
            Random my_random = new Random();
            a1 = (short)(my_random.Next(0, 255));
            b1 = (short)(my_random.Next(0, 255));
            // ja is mixed with b1 and jb before the call, and a1 and b1 go along as random inputs.
            ja = (byte)(ja ^ 0xF3); ja = (byte)(ja ^ b1); ja = (byte)(ja ^ jb); result = CalculateEx_2(out_array, ref ja, ref jb, ref a1, ref b1, KeyPath, 16, 2000);
            ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)(ja ^ 222); ja = (byte)(ja ^ a1);
            // The error is recorded, but the computed sum is still returned.
            if (result != 0)
            {
                LastError = result;
            }
            // The result is ja plus the two multiples of 120, negated when both inputs were
            // negative.
            if (n_negative) return (-(ja + a + b));
            else return (ja + a + b);
        }
        else
            return a + b;
    }
    // YSetValue 常数设置函数。
    // a long 类型，被设置的常数。
	// 返回值 long 类型，被设置后的常数。 
    public long YSetValue(long a)
    {
        byte[] array_ele = { 96, 213, 231, 97, 94, 3, 22, 81, 23, 192, 201, 182, 254, 18, 141, 148 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return 0;
        LastError = 0;
        bool n_negative = false;
        // Negative input is handled by its magnitude, and the sign is restored on return.
        if (a < 0) { a = -a; n_negative = true; }
        // Splits off the low byte: for a = 1000, ja = 232 and a becomes 768.
        short ja = (short)((a) - (((a) / 256) * 256));
        a -= ja;

        int result;
        short a1, b, c;
        short a2 = 0, b2 = 0, c2 = 0;
        Random my_random = new Random();
        a2 = (short)(my_random.Next(0, 255));
        b2 = (short)(my_random.Next(0, 255));
        c2 = (short)(my_random.Next(0, 255));
        result = CalculateEx_2(out_array, ref ja, ref a2, ref b2, ref c2, KeyPath, 16, 2000);
        // After the call, ja is rotated right and then left by one, which restores it. a1, b and c
        // are local copies whose mixing does not reach the return value.
        a1 = a2; b = b2; c = c2; ja = (byte)((ja >> 1) | (ja << 7)); c = (byte)(c ^ a1); a1 = (byte)(a1 ^ 252); c = (byte)(c ^ a1); a1 = (byte)(((a1 << 1) | (a1 >> 7))); ja = (byte)(((ja << 1) | (ja >> 7))); c = (byte)(c ^ 243); b = (byte)(((b << 1) | (b >> 7))); if (result != 0)
        {
            LastError = result;
            // Unlike YAdd, a failed key call returns 0 here.
            return 0;
        }
        if (n_negative) return (-(ja + a));
        else return (ja + a);
    }
    // YDivide 除法运算函数。
    // a long 类型，被除数。
    // b long 类型，除数。
    // 返回值 long 类型，运算结果为 a / b。 
    public long YDivide(long a, long b)
    {
        byte[] array_ele = { 8, 39, 174, 52, 232, 125, 20, 127, 24, 212, 11, 47, 98, 30, 203, 0 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return 0;
        LastError = 0;
        // Operands with different signs or a zero are divided directly; a zero divisor there
        // throws DivideByZeroException.
        if ((a > 0 && b > 0) || (a < 0 && b < 0))
        {
            // a becomes the quotient plus one: for 7 and 2, (7 + 2) / 2 = 4. b is then fixed at 1.
            a = System.Math.Abs(a); b = System.Math.Abs(b); a = ((a + b) / b); b = 1;
            bool add;
            // ja holds the low byte of that value and a keeps the rest, so 4 gives ja = 4 and a =
            // 0.
            short ja = (short)((a) - (((a) / 256) * 256));
            a -= ja;

            short jb;
            int result;
            short a1 = 0, b1 = 0;
            Random my_random = new Random();
            a1 = (short)(my_random.Next(0, 255));
            b1 = (short)(my_random.Next(0, 255));
            // If ja exceeds 1, the byte goes through the key and is added back later. Otherwise ja
            // and jb are reordered and the result is subtracted.
            if (ja > b) { jb = (short)b; ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)(ja ^ 120); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)(ja ^ 201); ja = (byte)((ja << 1) | (ja >> 7)); result = CalculateEx_2(out_array, ref ja, ref jb, ref a1, ref b1, KeyPath, 16, 2000); ja = (byte)(ja ^ b1); add = true; }
            else { jb = (short)b; b = ja; ja = jb; ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)(ja ^ 120); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)(ja ^ 201); ja = (byte)((ja << 1) | (ja >> 7)); result = CalculateEx_2(out_array, ref ja, ref jb, ref a1, ref b1, KeyPath, 16, 2000); ja = (byte)(ja ^ b1); add = false; }
            b = jb;
            if (result != 0)
            {
                LastError = result;
            }
            if (add)
            {
                // A negative sum or difference is clamped to 0, so this path never returns a
                // negative value.
                if ((a + ja) < 0) return 0;
                else return (a + ja);
            }
            else
            {
                if ((a - ja) < 0) return 0;
                else return (a - ja);
            }
        }
        else
            return (a / b);
    }
    // YMultiply 乘法运算函数。
    // a long 类型，被乘数。
　　// b long 类型，乘数。
　　// 返回值 long 类型，运算结果为 a * b	。	 
    public long YMultiply(long a, long b)
    {
        byte[] array_ele = { 170, 103, 238, 144, 209, 159, 167, 18, 110, 233, 92, 219, 133, 45, 59, 223 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return 0;
        LastError = 0;
        // Only non-zero operands of the same sign go through the key. Any other pair is multiplied
        // directly, and C# long multiplication is unchecked by default.
        if ((a > 0 && b > 0) || (a < 0 && b < 0))
        {
            a = System.Math.Abs(a); b = System.Math.Abs(b);

            // a becomes |a|*(|b|-1) and b becomes |a|, so the two add back to the product: for 6
            // and 4, a = 18 and b = 6, which sum to 24.
            long c = a;
            a *= (b - 1);
            b = c;

            // Each part is split into a remainder below 120 and a multiple of 120, as in YAdd.
            short ja = (short)((a) - (((a) / 120) * 120));
            short jb = (short)((b) - (((b) / 120) * 120));
            a -= ja; b -= jb;

            int result;
            short a1 = 0, b1 = 0;
            Random my_random = new Random();
            a1 = (short)(my_random.Next(0, 255));
            b1 = (short)(my_random.Next(0, 255));
            ja = (byte)((ja >> 1) | (ja << 7)); result = CalculateEx_2(out_array, ref ja, ref jb, ref a1, ref b1, KeyPath, 16, 2000); ja = (byte)(ja ^ 251); ja = (byte)(ja ^ 243); ja = (byte)(ja ^ 91); ja = (byte)(ja ^ 78); ja = (byte)((ja >> 1) | (ja << 7)); ja = (byte)(ja ^ a1); if (result != 0)
            {
                LastError = result;
            }
            // No sign is restored, which matches the positive product of two same-sign operands.
            return (ja + a + b);
        }
        else
            return (a * b);
    }
    // YDecrease 减法运算函数。
    // a long 类型，被减数。
    // b long 类型，减数。
	// 返回值 long 类型，运算结果为 a - b。     
    public long YDecrease(long a, long b)
    {
        byte[] array_ele = { 137, 146, 42, 233, 109, 242, 192, 193, 8, 0, 210, 152, 233, 242, 155, 99 };
        byte[] out_array = new byte[16];
        bool add;
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return 0;
        bool n_negative = false;
        LastError = 0;
        // Same-sign, non-zero operands go through the key. Any other pair is subtracted directly.
        if ((a > 0 && b > 0) || (a < 0 && b < 0))
        {
            if (a < 0 && b < 0) { a = -a; b = -b; n_negative = true; }
            // Each operand is split into its low byte and the rest, as in YSetValue.
            short ja = (short)((a) - (((a) / 256) * 256));
            short jb = (short)((b) - (((b) / 256) * 256));
            a -= ja; b -= jb;

            int result;
            short a1 = 0, b1 = 0;
            Random my_random = new Random();
            a1 = (short)(my_random.Next(0, 255));
            b1 = (short)(my_random.Next(0, 255));
            // The branch depends on which low byte is larger. If jb is larger, the two bytes are
            // swapped first, and add records whether the key result is later added or subtracted.
            if (ja > jb) { ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)(ja ^ 21); result = CalculateEx_2(out_array, ref ja, ref jb, ref a1, ref b1, KeyPath, 16, 2000); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); add = true; }
            else { short t; t = jb; jb = ja; ja = t; ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)(ja ^ 21); result = CalculateEx_2(out_array, ref ja, ref jb, ref a1, ref b1, KeyPath, 16, 2000); ja = (byte)((ja << 1) | (ja >> 7)); ja = (byte)((ja << 1) | (ja >> 7)); add = false; }
            if (result != 0)
            {
                LastError = result;
            }
            if (add)
            {
                // For two negative inputs, the result computed on their magnitudes is negated.
                if (n_negative) return (-(a - b + ja));
                else return (a - b + ja);
            }
            else { if (n_negative) return (-(a - b - ja)); else return (a - b - ja); }
        }
        else
            return (a - b);
    }
    // Compare 关系运算函数(大于，等于，小于)。
    // p1 long 类型，输入比较数 。	
    // p2 long 类型，输入比较数 。	
    // exp char 类型，输入比较关系(">","=","<")。	
    // 返回值 bool 类型，比较后的布尔值。	
    public bool compare(long p1, long p2, string exp)
    {
        byte[] array_ele = { 124, 39, 162, 136, 198, 125, 8, 226, 49, 192, 68, 244, 48, 22, 43, 238 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return false;
        // Only a same-sign, non-zero pair is transformed; any other pair is compared as given.
        if ((p1 > 0 && p2 > 0) || (p1 < 0 && p2 < 0))
        {
            p1 = System.Math.Abs(p1);
            p2 = System.Math.Abs(p2);

            int result;
            // The low 32 bits of |p1| are split into four bytes, lowest first: 0x01020304 gives a
            // = 4, b = 3, c = 2, d = 1.
            short a = (short)(p1 & 0xFF); short b = (short)((p1 >> 8) & 0xFF); short c = (short)((p1 >> 16) & 0xFF); short d = (short)((p1 >> 24) & 0xFF);

            result = CalculateEx_2(out_array, ref a, ref b, ref c, ref d, KeyPath, 16, 2000);
            if (result != 0)
            {
                LastError = result;
                // A failed key call returns false and keeps the error code.
                return false;
            }
            // p1 is rebuilt from the four bytes after mixing, so any bits of |p1| above 32 are
            // lost.
            a = (byte)(a ^ c); d = (byte)((d << 1) | (d >> 7)); b = (byte)(b ^ d); d = (byte)((d << 1) | (d >> 7)); a = (byte)((a << 1) | (a >> 7)); d = (byte)((d << 1) | (d >> 7)); a = (byte)((a >> 1) | (a << 7)); a = (byte)((a >> 1) | (a << 7)); p1 = ((long)a | ((long)b << 8) | ((long)c << 16) | ((long)d << 24));
        }
        // exp must match ">", "<" or "=" exactly. Any other string sets LastError to -3 and
        // returns false.
        if (exp == ">")
        {
            return (p1 > p2);
        }
        else if (exp == "<")
        {
            return (p1 < p2);
        }
        else if (exp == "=")
        {
            return (p1 == p2);
        }
        LastError = -3;
        return false;
    }
    // CheckKey 算法钥匙比较函数。
    // 返回值 bool 类型，true, 与标准加密钥匙相同; false, 与标准加密钥匙不相同。
    public bool CheckKey()
    {
        byte[] array_ele = { 101, 81, 120, 253, 49, 79, 56, 75, 76, 173, 237, 15, 28, 144, 135, 15 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return false;
        short tmpa, tmpb, tmpc, tmpd, a, b, c, d;
        Random my_random = new Random();
        // Each random input is kept in a tmp copy so the device's output can be checked against a
        // local calculation.
        a = tmpa = (short)(my_random.Next(0, 255));
        b = tmpb = (short)(my_random.Next(0, 255));
        c = tmpc = (short)(my_random.Next(0, 255));
        d = tmpd = (short)(my_random.Next(0, 255));
        LastError = CalculateEx_2(out_array, ref a, ref b, ref c, ref d, KeyPath, 16, 2000);
        // A failed key call returns false with the error code kept.
        if (LastError != 0) return false;
        // The copies go through a fixed local sequence of rotations and XORs. tmpc is never
        // changed, so c must come back unchanged.
        tmpb = (byte)((tmpb << 1) | (tmpb >> 7)); tmpb = (byte)(tmpb ^ tmpd); tmpd = (byte)(tmpd ^ tmpa); tmpd = (byte)(tmpd ^ tmpc); tmpb = (byte)(tmpb ^ 237); tmpd = (byte)((tmpd >> 1) | (tmpd << 7)); tmpa = (byte)(tmpa ^ 183); tmpb = (byte)((tmpb << 1) | (tmpb >> 7));
        // True only when all four device outputs match the local results.
        if (a == tmpa && b == tmpb && c == tmpc && d == tmpd) return true; else return false;
    }

    // Yor 实现逻辑或运算。
    // a bool 类型，输入 a。	
    // b bool 类型，输入 b。	
    // 返回值 bool 类型，a 或 b。	
    public bool Yor(bool a, bool b)
    {
        byte[] array_ele = { 17, 126, 10, 248, 208, 125, 216, 246, 30, 250, 11, 200, 234, 9, 15, 17 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return false;
        LastError = 0;
        // Each bool is sent as 1 or 0, and two random shorts fill the other inputs.
        short a1; if (a == true) a1 = 1; else a1 = 0;
        short b1; if (b == true) b1 = 1; else b1 = 0;
        int result;
        short a2 = 0, b2 = 0;
        Random my_random = new Random();
        a2 = (short)(my_random.Next(0, 255));
        b2 = (short)(my_random.Next(0, 255));
        result = CalculateEx_2(out_array, ref a1, ref b1, ref a2, ref b2, KeyPath, 16, 2000);
        // The mixing after the call uses the returned b1 and b2.
        a1 = (byte)(a1 ^ 86); a1 = (byte)(a1 ^ 118); a1 = (byte)(a1 ^ b1); a1 = (byte)((a1 >> 1) | (a1 << 7)); a1 = (byte)(a1 ^ b2); a1 = (byte)(a1 ^ 211); a1 = (byte)((a1 << 1) | (a1 >> 7));
        if (result != 0)
        {
            LastError = result;
        }
        // True only if the mixed value is exactly 1; a failed key call still reaches this check
        // after LastError is set.
        if (a1 == 1) return true; else return false;
    }

    // YAnd 实现逻辑与运算。
    // a bool 类型，输入 a。
	// b bool 类型，输入 b。
	// 返回值 bool 类型，a 与 b。	
    public bool YAnd(bool a, bool b)
    {
        byte[] array_ele = { 40, 98, 61, 110, 142, 25, 8, 96, 245, 203, 226, 18, 46, 246, 173, 11 };
        byte[] out_array = new byte[16];
        LastError = E_Dec_6(E_Hkey, E_Lkey, array_ele, out_array, KeyPath);
        if (LastError != 0) return false;
        LastError = 0;
        short a1; if (a == true) a1 = 1; else a1 = 0;
        short b1; if (b == true) b1 = 1; else b1 = 0;
        int result;
        short a2 = 0, b2 = 0;
        Random my_random = new Random();
        a2 = (short)(my_random.Next(0, 255));
        b2 = (short)(my_random.Next(0, 255));
        // Unlike Yor, a1 is rotated and mixed with the random b2 before the key call, and then
        // mixed with the returned b1 afterwards.
        a1 = (byte)((a1 << 1) | (a1 >> 7)); a1 = (byte)(a1 ^ 201); a1 = (byte)((a1 << 1) | (a1 >> 7)); a1 = (byte)(a1 ^ b2); result = CalculateEx_2(out_array, ref a1, ref b1, ref a2, ref b2, KeyPath, 16, 2000); a1 = (byte)(a1 ^ b1); a1 = (byte)(a1 ^ 11); a1 = (byte)(a1 ^ 62);
        if (result != 0)
        {
            LastError = result;
        }
        // True only if a1 ends at exactly 1; key errors still fall through to this check.
        if (a1 == 1) return true; else return false;
    }

}
