namespace TestGetMessageFromServer.WebReference {
    // Event arguments of the family web service's asynchronous calls, whose delegates Reference.cs holds.

    public class CreateUserCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<bool> { internal CreateUserCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class DeleteFileCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<bool> { internal DeleteFileCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class DownLoadNewsCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string> { internal DownLoadNewsCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class DownloadFileCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<byte[]> { internal DownloadFileCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class FindImageCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string[]> { internal FindImageCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetRootCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string> { internal GetRootCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetRootFamilyDirectory1CompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string[]> { internal GetRootFamilyDirectory1CompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetRootFamilyDirectory2CompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string[]> { internal GetRootFamilyDirectory2CompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetRootFamilyFile1CompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string[]> { internal GetRootFamilyFile1CompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetRootFamilyFile2CompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string[]> { internal GetRootFamilyFile2CompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetThumbnailCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<byte[]> { internal GetThumbnailCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetThumbnailGroupCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<byte[][]> { internal GetThumbnailGroupCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetUser2CompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string[]> { internal GetUser2CompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetUserCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string[]> { internal GetUserCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class HelloWorldCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<string> { internal HelloWorldCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class IsExistsDirCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<bool> { internal IsExistsDirCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class IsExistsFileCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<bool> { internal IsExistsFileCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class RenameCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<bool> { internal RenameCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class UploadFileCompletedEventArgs : TalteNix.GlsCommon2.ServiceCompletedEventArgs<bool> { internal UploadFileCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { } }
}
