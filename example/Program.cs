using System;

// Finds the user key with each softkey class in turn and, when it is there, runs a few
// key-protected calls.
class Program
{
    [STAThread]
    static void Main()
    {
        foreach (dynamic key in new object[] { new softkey(), new WindowsApplication2.softkey() })
        {
            string name = key.GetType().FullName;
            if (!key.Ini())
            {
                Console.WriteLine(name + ": no user key found, error " + key.YGetLastError());
                continue;
            }
            Console.WriteLine(name + ": Ystrcat(\"ab\", \"cd\") = " + key.Ystrcat("ab", "cd"));
            Console.WriteLine(name + ": YAdd(250, 7) = " + key.YAdd(250, 7));
            Console.WriteLine(name + ": CheckKey() = " + key.CheckKey());
        }
    }
}
