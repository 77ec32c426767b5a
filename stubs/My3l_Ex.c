/* Stand-in for My3l_Ex.dll, the native library of the USB user key, with no key attached and no
 * key server to reach. It is not the key's library: it finds no key, reads, writes and decodes
 * nothing, and every call answers NO_KEY. Built with gcc into a shared object and laid beside the
 * assemblies as My3l_Ex.dll and My3l_ex.dll, the two names that the softkey classes import. */

#define NO_KEY (-1)

int FindPort(int start, char *OutKeyPath) { return NO_KEY; }
int FindPort_3(const char *filename, int start, char *OutKeyPath) { return NO_KEY; }
int FindPort_4(const char *filename, int start, const char *HKey, const char *LKey, char *OutKeyPath) { return NO_KEY; }
int Cal_2(const char *filename, int start, int pos, short *a, short *b, short *c, short *d, const char *KeyPath, int cycle) { return NO_KEY; }
int CalculateEx_3(const char *filename, int start, int pos, short *a, short *b, short *c, short *d, const char *KeyPath, int cycle) { return NO_KEY; }
int CalculateEx_2(unsigned char *array_ele, short *a, short *b, short *c, short *d, const char *KeyPath, int mylen, int cycle) { return NO_KEY; }
int E_Ex_3(const char *HKey, const char *LKey, const char *filename, const char *filename_lll, const char *KeyPath) { return NO_KEY; }
int E_Dec_6(const char *HKey, const char *LKey, unsigned char *array_ele2, unsigned char *out_array, const char *KeyPath) { return NO_KEY; }
int GetIDVersionEx(int *ID, short *version, const char *KeyPath) { return NO_KEY; }
int YReadEx(int Address, unsigned char *OutData, const char *KeyPath) { return NO_KEY; }
int YWriteEx(unsigned char OutData, int Address, const char *KeyPath) { return NO_KEY; }
int ReadString(unsigned char *OutString, int Address, int vlen, const char *KeyPath) { return NO_KEY; }
int WriteString(const char *OutString, int Address, const char *KeyPath) { return NO_KEY; }
int ConnectServer(const char *servername, int port) { return NO_KEY; }
int DisconnectServer(void) { return NO_KEY; }
void AutoDisConnect(unsigned int timer, int biao) { }
