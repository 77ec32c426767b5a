/*
 * Runs each no-key test once per softkey class and calls members through dynamic, so one test body
 * serves both unrelated types. AnswersNoKey checks a single call's answer and the error it leaves.
 * MessageBoxesShown wraps calls that raise dialogs, counting and closing them from a timer. The
 * reflection test invokes each DllImport method with default arguments from Argument and expects
 * NoKey from those returning int.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

// Each job of both softkey classes against the stand-in for My3l_Ex.dll in stubs/, which reports
// no key: every call ends in what its own code answers then, and YGetLastError() holds NoKey.
public class SoftkeyTests
{
    /// <summary>
    /// Both the key object's YGetLastError and every int-returning import are expected to report
    /// this code; it is cast to int for the imports.
    /// </summary>
    const long NoKey = -1;

    /// <summary>
    /// Supplies both class types to every Theory, so each test runs twice.
    /// </summary>
    public static TheoryData<Type> Classes = new TheoryData<Type> { typeof(softkey), typeof(WindowsApplication2.softkey) };

    // A new key object (which clears LastError), one call on it, its answer and the error it leaves.
    static void AnswersNoKey(Type type, object expected, Func<dynamic, object> call)
    {
        dynamic key = Activator.CreateInstance(type);
        // Assert.Equal compares the boxed values, so the expected type must match the answer's
        // type exactly: 0 and 0L are not equal here.
        Assert.Equal(expected, call(key));
        Assert.Equal(NoKey, (long)key.YGetLastError());
    }

    // Runs the call, closing each message box that it shows; returns how many were shown.
    static int MessageBoxesShown(Action call)
    {
        int shown = 0;
        // A Windows Forms timer ticks on this thread's message loop, which keeps running while a
        // modal dialog blocks call(). Disposing the timer stops any further ticks.
        using (Timer timer = new Timer { Interval = 100 })
        {
            timer.Tick += (sender, e) =>
            {
                // ToArray takes a snapshot because closing a form changes Application.OpenForms
                // during enumeration. Each form found on a tick adds one to the count.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) { shown++; form.Close(); }
            };
            timer.Start();
            call();
        }
        return shown;
    }

    [Theory, MemberData(nameof(Classes))]
    public void IniFindsNoKeyAndSaysSo(Type type)
    {
        // Expects exactly one dialog during Ini, along with a false answer and NoKey.
        Assert.Equal(1, MessageBoxesShown(() => AnswersNoKey(type, false, k => k.Ini())));
    }

    [Theory, MemberData(nameof(Classes))]
    public void Ini2FindsNoKeyWithTheGivenIdentity(Type type)
    {
        Assert.Equal(1, MessageBoxesShown(() => AnswersNoKey(type, false, k => k.Ini_2("12345678", "9ABCDEF0"))));
    }

    [Theory, MemberData(nameof(Classes))]
    public void ReadKeyFailsWithNoKey(Type type)
    {
        dynamic key = Activator.CreateInstance(type);
        Assert.False(key.F_ReadKey());
    }

    [Theory, MemberData(nameof(Classes))]
    public void StringCallsAnswerEmptyWithNoKey(Type type)
    {
        AnswersNoKey(type, "", k => k.Ystrcat("ab", "cd"));
        AnswersNoKey(type, 0, k => k.YCompareString("ab", "cd"));
        AnswersNoKey(type, "", k => k.Ystrcpy("ab"));
    }

    [Theory, MemberData(nameof(Classes))]
    public void ArithmeticAnswersZeroWithNoKey(Type type)
    {
        AnswersNoKey(type, 0L, k => k.YAdd(250, 7));
        AnswersNoKey(type, 0L, k => k.YSetValue(-300));
        AnswersNoKey(type, 0L, k => k.YDivide(17, 5));
        AnswersNoKey(type, 0L, k => k.YMultiply(7, 5));
        AnswersNoKey(type, 0L, k => k.YDecrease(9, 4));
    }

    [Theory, MemberData(nameof(Classes))]
    public void CompareAnswersFalseWithNoKey(Type type)
    {
        AnswersNoKey(type, false, k => k.compare(5, 3, ">"));
    }

    [Theory, MemberData(nameof(Classes))]
    public void LogicAnswersFalseWithNoKey(Type type)
    {
        AnswersNoKey(type, false, k => k.Yor(true, false));
        AnswersNoKey(type, false, k => k.YAnd(true, true));
    }

    [Theory, MemberData(nameof(Classes))]
    public void CheckKeyFailsWithNoKey(Type type)
    {
        AnswersNoKey(type, false, k => k.CheckKey());
    }

    [Fact]
    public void ServerConnectIsRefusedAndSaysSo()
    {
        WindowsApplication2.softkey key = new WindowsApplication2.softkey();
        long code = 0;
        // The result is assigned inside the lambda because MessageBoxesShown returns only the
        // dialog count.
        Assert.Equal(1, MessageBoxesShown(() => code = key.ServerConnect("localhost", 3152)));
        Assert.Equal(NoKey, code);
        Assert.Equal(NoKey, key.YGetLastError());
        // The disconnect answer itself must be NoKey.
        Assert.Equal(NoKey, key.ServerDisConnect());
    }

    // Every DllImport of the class reaches the library by its own name and form.
    [Theory, MemberData(nameof(Classes))]
    public void DirectKeyCallsAnswerNoKey(Type type)
    {
        // PinvokeImpl marks DllImport declarations, so the class's ordinary wrapper methods are
        // left out.
        MethodInfo[] imports = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Where(m => (m.Attributes & MethodAttributes.PinvokeImpl) != 0).ToArray();
        // Stops the loop below from passing with nothing checked.
        Assert.NotEmpty(imports);
        foreach (MethodInfo import in imports)
        {
            object answer = import.Invoke(null, import.GetParameters().Select(p => Argument(p.ParameterType)).ToArray());
            // Other return types are only invoked, so the test fails for them only if the call
            // throws.
            if (import.ReturnType == typeof(int)) Assert.Equal((int)NoKey, answer);
        }
    }

    static object Argument(Type type)
    {
        // A ref parameter's type is reported with an ampersand, so the element type is used to
        // build the value passed through the argument array.
        if (type.IsByRef) type = type.GetElementType();
        if (type == typeof(string)) return "";
        // Gives output-string parameters a 260-character buffer. Other types fall through to
        // Activator's default, such as 0 for int.
        if (type == typeof(StringBuilder)) return new StringBuilder(260);
        if (type == typeof(byte[])) return new byte[16];
        return Activator.CreateInstance(type);
    }
}
