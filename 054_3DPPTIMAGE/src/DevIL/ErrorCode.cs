namespace _3DPPT_IMAGE.DevIL
{
    /// <summary>
    /// Values returned by ilGetError, which must equal DevIL's constants. NoError is 0, the
    /// default. FileReadError and FileWriteError share 0x0512, so they cannot be told apart or both
    /// used as switch cases.
    /// </summary>
    enum ErrorCode
    {
        /// <summary>No error</summary>
        NoError                = 0x0000,
        InvalidParam            = 0x0509,
        /// <summary>Couldn't open file</summary>
        CouldNotOpenFile        = 0x050A,
        InvalidValue            = 0x0505,
        IllegalOperation        = 0x0506,
        IllegalFileValue        = 0x0507,
        /// <summary>Invalid file header</summary>
        InvalidFileHeader        = 0x0508,
        /// <summary>Invalid extension passed with the real image type</summary>
        InvalidExtension        = 0x050B,
        /// <summary>File to be written to already exists</summary>
        FileAlreadyExists        = 0x050C,
        OutFormatSame            = 0x050D,
        InvalidConversion        = 0x0510,
        /// <summary>Bad dimensions</summary>
        BadDimensions            = 0x0511,
        /// <summary>Returned by devil's read/write implementation if a file error occurs</summary>
        FileReadError            = 0x0512,
        /// <summary>Returned by devil's read/write implementation if a file error occurs</summary>
        FileWriteError            = 0x0512,
        /// <summary>Image format not supported</summary>
        FormatNotSupported        = 0x0503,
        /// <summary>One of the internal enums was not valid</summary>
        InvalidEnum            = 0x0501,
        /// <summary>Couldn't allocate memory</summary>
        OutOfMemory            = 0x0502,
        InternalError            = 0x0504,
        /// <summary>Stack overflow</summary>
        StackOverflow            = 0x050E,
        /// <summary>Stack underflow</summary>
        StackUnderflow            = 0x050F,
        LibJp2Error            = 0x05E6,
        LibPngError            = 0x05E3,
        LibJpegError            = 0x05E2,
        LibTiffError            = 0x05E4,
        LibMngError            = 0x05E5,
        LibGifError            = 0x05E1,
        LibExrError            = 0x05E7,
        /// <summary>
        /// Unkwown here is 0x5FF, not 0 as in ImageType.
        /// </summary>
        Unkwown            = 0x5FF
    }
}
