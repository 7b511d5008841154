using System;

/// <summary>
/// Defines string table keys for localized UI texts.
/// </summary>
[Serializable]
public enum StringTableEnum
{
    /// <summary>Key for showrooms localization</summary>
    showrooms,
    /// <summary>Key for help welcome localization</summary>
    help_welcome,
    /// <summary>Key for help welcome without AR localization</summary>
    help_welcomeNoAr,
    /// <summary>Key for floor search tutorial localization</summary>
    help_floorsearchTutorial,
    /// <summary>Key for occlusion tutorial localization</summary>
    help_occlusionTutorial,
    /// <summary>Key for help welcome title localization</summary>
    help_welcomeTitle,
    /// <summary>Key for occlusion title localization</summary>
    help_occlusionTitle,
    /// <summary>Key for default help title localization</summary>
    help_defaultTitle,
    /// <summary>Key for search button localization</summary>
    searchButton,
    /// <summary>Key for share button localization</summary>
    shareButton,
    /// <summary>Key for back button localization</summary>
    backButton,
    /// <summary>Key for login button localization</summary>
    loginButton,
    /// <summary>Key for logout button localization</summary>
    logoutButton,
    /// <summary>Key for login text localization</summary>
    loginText,
    /// <summary>Key for email preview text localization</summary>
    emailPreviewText,
    /// <summary>Key for password preview text localization</summary>
    pwPreviewText,
    /// <summary>Key for forget password button localization</summary>
    forgetPasswordButton,
    /// <summary>Key for register button localization</summary>
    registerButton,
    /// <summary>Key for account button localization</summary>
    accountBtn,
    /// <summary>Key for my rooms label localization</summary>
    myRoomsLabel,
    /// <summary>Key for registered since label localization</summary>
    registeredSinceLabel,
    /// <summary>Key for confirm password button localization</summary>
    confirmPWButton,
    /// <summary>Key for user login error localization</summary>
    userLoginError,
    /// <summary>Key for user register error localization</summary>
    userRegisterError,
    /// <summary>Key for user register password mismatch error localization</summary>
    userRegisterPasswordDontMatchError,
    /// <summary>Key for public rooms label localization</summary>
    publicRoomsLabel,
    /// <summary>Key for first name preview text localization</summary>
    firstNamePreviewText,
    /// <summary>Key for last name preview text localization</summary>
    lastNamePreviewText,
    /// <summary>Key for reset password button localization</summary>
    resetPasswordButton,
    /// <summary>Key for reset confirm text localization</summary>
    resetConfirmText,
    /// <summary>Key for confirm email text localization</summary>
    confirmEmailText,
    /// <summary>Key for registering a new account localization</summary>
    registerNewAccount
}
