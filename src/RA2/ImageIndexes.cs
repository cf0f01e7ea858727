namespace Workbench.RA2
{
    /// <summary>
    /// Indexes into frmMain's tree view image list (folder, application, cog, printer, chip).
    /// </summary>
    public static class ImageIndexes
    {
        public const int ImageFolderClosed = 0;
        public const int ImageOverview = 1;
        public const int ImageSettings = 3;
        public const int ImagePrinting = 13;
        public const int ImageProgram = 14;
    }
}
