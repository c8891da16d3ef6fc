/*
 * Contract for one storage endpoint of a sync, reporting its kind through Type and its link state
 * through Connected. Open, Close and most other operations report success as a bool, and the
 * connection settings live in the Hostname, Root, Username and Password properties.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace sync
{
    public interface IConnection
    {
        enum ConnectionType { FTP, Local, Mobile, Network, SFTP, Removable, Zip, Server }

        enum ResultType {FilesOnly, FolderOnly, FilesAndFolders}

        bool Open();
        bool Close();

        /// <summary>
        /// ResultType picks whether the listing returns files, folders or both, and both is the
        /// default.
        /// </summary>
        List<string> ListDirectory(string directory = "", ResultType resulttype = ResultType.FilesAndFolders);
        DirectoryList ListDirectoryDetail(string directory = "");

        DirectoryInformation DirectoryDetail(string directory = "");

        FileInformation FileDetail(string file, string directory = "");

        /// <summary>
        /// The bool form writes into a stream passed by reference, while the Stream-returning
        /// overload hands a stream to the caller and has endUpload declared beside it; Download
        /// follows the same pattern.
        /// </summary>
        bool Upload(FileInformation sourceFile, ref Stream sourceStream, string targetFilename);

        Stream Upload(FileInformation sourceFile, string targetFilename);
        void endUpload();

        bool Download(FileInformation sourceFile, ref Stream targetStream);

        Stream Download(FileInformation sourceFile);
        void endDownload();


        bool Delete(string filename);

        bool FileExists(string filename);

        bool DirectoryExists(string filename);

        long GetFileSize(string filename);

        bool Rename(string sourceFilename, string newName);

        bool RenameDirectory(string sourceFilename, string newName);

        bool CreateDirectory(string dirpath);

        bool DeleteDirectory(string dirpath);

        TimeSpan TimeDiff();

        bool SetTime(string path, DateTime newtime);

        string Displayname { get; }

        ConnectionType Type { get; }

        String Hostname { get; set; }

        String Root { get; set; }

        String Username { get; set; }

        String Password { get; set; }

        String CurrentDirectory { get; set; }

        string DirectorySeperator { get; set; }

        bool Connected { get; }

        ConnectionInfo Info { get; }

    }
}
