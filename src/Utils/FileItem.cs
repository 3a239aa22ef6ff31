/*
 * Describes one file to upload, built from a file on disk or from a name and bytes, with an
 * optional MIME type. The getters fill in what is missing on demand: the name from the FileInfo,
 * the MIME type by sniffing the content's leading bytes, and the content by reading the whole
 * file.
 */
using System;
using System.IO;

namespace TallaVo.POP.OpenAPI.Utils
{
    public class FileItem
    {
        private String fileName;
        private String mimeType;
        private byte[] content;
        private FileInfo file;

        public FileItem(FileInfo file)
        {
            this.file = file;
        }

        public FileItem(String filePath)
        {
            file = new FileInfo(filePath);
        }

        public FileItem(String fileName, byte[] content)
        {
            this.fileName = fileName;
            this.content = content;
        }

        public FileItem(String fileName, byte[] content, String mimeType)
        {
            this.fileName = fileName;
            this.content = content;
            this.mimeType = mimeType;
        }

        public String getFileName()
        {
            // For items built from bytes without a name this stays null.
            if (fileName == null && file != null)
            {
                fileName = file.Name;
            }

            return fileName;
        }

        public String getMimeType()
        {
            if (mimeType == null)
            {
                // Stored after the first sniff, so later calls skip reading the content.
                mimeType = TallavoUtils.getMimeType(getContent());
            }

            return mimeType;
        }

        public byte[] getContent()
        {
            try
            {
                // Bytes read from disk are not stored, so every call on a path-based item opens
                // and reads the file again.
                if (this.content != null)
                {
                    return this.content;
                }

                using (FileStream openStream = file.OpenRead())
                {
                    byte[] content = new byte[openStream.Length];
                    // Reads until the full length is in; files of 2 GB or more overflow
                    // Convert.ToInt32.
                    openStream.ReadExactly(content, 0, Convert.ToInt32(openStream.Length));
                    return content;
                }

            }catch(Exception ex)
            {
                throw ex;
            }
        }
    }
}
