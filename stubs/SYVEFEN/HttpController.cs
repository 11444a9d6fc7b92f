// Stand-in for SYVEFEN's HttpController (not SYVEFEN): it marks a licensed function as used with the licence server.
// There is no licence server here, so the mark is always refused.
using System;

namespace SYVEFEN
{
    public static class HttpController
    {
        public static void MarkLicUsed(int functionId)
        {
            throw new UnauthorizedAccessException("未获得授权 (function 0x" + functionId.ToString("x") + ")");
        }
    }
}
