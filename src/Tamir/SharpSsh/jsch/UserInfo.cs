using System;

namespace Tamir.SharpSsh.jsch
{
    /**
    * Provides general user interact control. Some predesigned UI can be attached to this class
    */
	[System.Runtime.InteropServices.ComVisible(true)]
    public interface UserInfo
    {
        /**
         * Gets pass phrase.
         @return pass phrase
         */
        String getPassphrase();
        /**
         * Gets password.
         @return password
         */
        String getPassword();
        /**
         * Prompt password.
         @message message to show
         */
        bool promptPassword(String message);
        /**
         * Prompt pass phrase.
         @message message to show
         */
        bool promptPassphrase(String message);
        /**
         * Prompt Yes/No dialog.
         @message message to show
         */
        bool promptYesNo(String message);
        /**
         * Show a message.
         @message message to show
         */
        void showMessage(String message);
    }
}
