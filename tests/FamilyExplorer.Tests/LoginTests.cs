using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FamilyExplorer;
using Xunit;

public class LoginTests : IDisposable
{
    readonly string data = TestServer.Data;
    readonly FormLogin form = new FormLogin();

    public LoginTests()
    {
        TestServer.Reset("", "");
    }

    public void Dispose() => form.Dispose();

    T Field<T>(string name) => Private.Field<T>(form, name);

    void Call(string handler)
    {
        using (new Answer("OK"))
            Private.Call(form, handler, form, EventArgs.Empty);
    }

    void CreateUser(string name, string password, string repeat)
    {
        Field<TextBox>("txt_NewUserName").Text = name;
        Field<TextBox>("txt_NewPwd").Text = password;
        Field<TextBox>("txt_RepeatPassword").Text = repeat;
        Call("originalUI_btU_OkCreateUser_Click");
    }

    void LogIn(string name, string password)
    {
        Field<TextBox>("txtUserName").Text = name;
        Field<TextBox>("txtPassword").Text = password;
        Call("originalUI_btU_Login_Click");
    }

    [Fact]
    public void ANewUserLogsInWithHisRightsAndAWrongPasswordIsRefused()
    {
        CreateUser("张三", "secret", "secret");

        LogIn("张三", "wrong");
        Assert.NotEqual(DialogResult.OK, form.DialogResult);
        Assert.Null(form.GetUser);

        LogIn("张三", "secret");
        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.Equal("张三", form.GetUser.UserName);
        Assert.True(form.GetUser.At_Brouse);
        Assert.False(form.GetUser.At_Upload);
    }

    [Fact]
    public void CreatingAUserChecksTheNameAndThatBothPasswordsAgree()
    {
        var errors = Field<ErrorProvider>("error_CreateUser");
        CreateUser("", "a", "a");
        Assert.NotEmpty(errors.GetError(Field<TextBox>("txt_NewUserName")));
        CreateUser("李四", "a", "b");
        Assert.NotEmpty(errors.GetError(Field<TextBox>("txt_NewPwd")));
        Assert.DoesNotContain("李四", File.ReadAllText(Path.Combine(data, "users.txt")));
    }
}
