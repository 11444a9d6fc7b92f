namespace TalteNix.WebReference1 {
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void CreateUserCompletedEventHandler(object sender, CreateUserCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void DeleteDirCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void DeleteFileCompletedEventHandler(object sender, DeleteFileCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void DownLoadNewsCompletedEventHandler(object sender, DownLoadNewsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void DownloadFileCompletedEventHandler(object sender, DownloadFileCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void FindImageCompletedEventHandler(object sender, FindImageCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetLatestVersionCompletedEventHandler(object sender, GetLatestVersionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetRootCompletedEventHandler(object sender, GetRootCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetRootFamilyDirectory1CompletedEventHandler(object sender, GetRootFamilyDirectory1CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetRootFamilyDirectory2CompletedEventHandler(object sender, GetRootFamilyDirectory2CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetRootFamilyFile1CompletedEventHandler(object sender, GetRootFamilyFile1CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetRootFamilyFile2CompletedEventHandler(object sender, GetRootFamilyFile2CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetThumbnailCompletedEventHandler(object sender, GetThumbnailCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetThumbnailGroupCompletedEventHandler(object sender, GetThumbnailGroupCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetUser2CompletedEventHandler(object sender, GetUser2CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetUserCompletedEventHandler(object sender, GetUserCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void HelloWorldCompletedEventHandler(object sender, HelloWorldCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void IsExistsDirCompletedEventHandler(object sender, IsExistsDirCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void IsExistsFileCompletedEventHandler(object sender, IsExistsFileCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void RenameCompletedEventHandler(object sender, RenameCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void UploadFileCompletedEventHandler(object sender, UploadFileCompletedEventArgs e);
}
