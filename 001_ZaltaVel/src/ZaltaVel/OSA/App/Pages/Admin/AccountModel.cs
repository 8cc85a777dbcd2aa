/*
 * Handles the admin account page: its POST changes the stored account credentials and can clear
 * saved defaults, replying with JSON holding success and message. A new username goes through
 * SwitchAccounts, which writes the new credentials, re-runs AppApi.Init(true) and, on failure,
 * writes the old credentials back and re-initializes before rethrowing. The same username with a
 * new password is checked with AppApi.Authenticate_WithAccount instead. Changes persist only where
 * AdminConfig.Save is called. The two Get helpers list the distinct non-empty default product and
 * user ids across the configured MFP devices.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using WF.SDK.Models;
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;

namespace ZaltaVel.OSA.App.Pages.Admin
{
   [Authorize]
   public class AccountModel : PageModel
   {
      public IActionResult OnGet()
      {
         return Page();
      }
      
      public IActionResult OnPost()
      {
         var request = HttpContext.Request;
         var form = request.Form;

         if (form == null)
         {
            // A missing form counts as success with an empty message, and nothing is changed.
            return new JsonResult(new { success = true, message = "" });
         }
         // Both the username and password keys must be present; no config change or login is
         // attempted otherwise.
         if (!form.ContainsKey("AccountUsername") || !form.ContainsKey("AccountPassword"))
         {
            return new JsonResult(new { success = false, message = "Missing Required Fields. Configuration Unchanged."});
         }
         
         var username = (string)form["AccountUsername"];
         var password = (string)form["AccountPassword"];
         // Only whether a key is present counts here, so these work as checkboxes whose values are
         // ignored.
         var resetConfig = form.ContainsKey("AccountResetConfig");
         var keepDefaultEmail =  form.ContainsKey("AccountKeepDefaultEmail");
         var keepDefaultSubject = form.ContainsKey("AccountKeepDefaultSubject");
         var keepDefaultCoverPageFrom = form.ContainsKey("AccountKeepDefaultCoverPageFrom");
         var keepMfpConfigs = form.ContainsKey("AccountKeepMfpConfigs");

         if (username != AppConfig.User)
         {
            // Changed Username
            try
            {
               SwitchAccounts(username, password);

               // A field is cleared only when reset is requested and its keep box is absent: with
               // reset and keep-email set, the email stays and subject, cover page sender and
               // devices are cleared.
               if (!keepDefaultEmail && resetConfig)
               {
                  AppConfig.AdminConfig.DefaultEmail = "";
               }
               if (!keepDefaultSubject && resetConfig)
               {
                  AppConfig.AdminConfig.DefaultSubject = "";
               }
               if (!keepDefaultCoverPageFrom && resetConfig)
               {
                  AppConfig.AdminConfig.DefaultCoverPageFrom = "";
               }
               if (!keepMfpConfigs && resetConfig)
               {
                  AppConfig.AdminConfig.MfpDevices.Clear();
               }
               AppConfig.AdminConfig.Save();
               
               return new JsonResult(new { success = true, message = "Successfully Switched Accounts." });
            }
            catch (Exception)
            {
               // The catch covers the resets and Save as well as the switch, so any exception in
               // this block returns this reply.
               return new JsonResult(new { success = false, message = "Failed to Authenticate. Configuration Unchanged." });
            }
         }

         // Same Username
         if (password != AppConfig.Pass)
         {
            // Check if new password is valid
            var tempOldPassword = AppConfig.AdminConfig.Pass;
            // A null result means the new password did not log in as an admin on the current
            // account.
            LoginInfo login = AppApi.Authenticate_WithAccount(username, password, AppApi.Account, UserRoleLevel.Admin);
            if (login == null)
            {
               // Puts back the AdminConfig.Pass value read before the authentication call.
               AppConfig.AdminConfig.Pass = tempOldPassword;
               return new JsonResult(new { success = false, message = "Failed to Login with new Password. Configuration Unchanged." });
            }
            
            if (resetConfig)
            {
               if (!keepDefaultEmail)
               {
                  AppConfig.AdminConfig.DefaultEmail = "";
               }
               if (!keepDefaultSubject)
               {
                  AppConfig.AdminConfig.DefaultSubject = "";
               }
               if (!keepDefaultCoverPageFrom)
               {
                  AppConfig.AdminConfig.DefaultCoverPageFrom = "";
               }
               if (!keepMfpConfigs)
               {
                  AppConfig.AdminConfig.MfpDevices.Clear();
               }
               AppConfig.AdminConfig.Save();
               return new JsonResult(new { success = true, message = "Account Updated and Configuration Reset." });
            }
            else
            {
               // Saves without clearing any field when reset is not requested.
               AppConfig.AdminConfig.Save();
               return new JsonResult(new { success = true, message = "Account Updated." });
            }
         }
         else
         {
            // Same Account & Same Password
            
            if (resetConfig)
            {
               if (!keepDefaultEmail)
               {
                  AppConfig.AdminConfig.DefaultEmail = "";
               }
               if (!keepDefaultSubject)
               {
                  AppConfig.AdminConfig.DefaultSubject = "";
               }
               if (!keepDefaultCoverPageFrom)
               {
                  AppConfig.AdminConfig.DefaultCoverPageFrom = "";
               }
               if (!keepMfpConfigs)
               {
                  AppConfig.AdminConfig.MfpDevices.Clear();
               }
               AppConfig.AdminConfig.Save();
               return new JsonResult(new { success = true, message = "Configuration Reset." });
            }
            else
            {
               // Same username and password without reset makes no change and does not call Save.
               return new JsonResult(new { success = true, message = "Configuration Unchanged." });
            }
         }
      }

      public List<Guid> GetDefaultMfpProducts()
      {
         var productList = new List<Guid>();
         foreach (var mfp in AppConfig.AdminConfig.MfpDevices)
         {
            // Skips Guid.Empty and repeats, so devices with product ids A, A and empty give the
            // list [A].
            if (!productList.Contains(mfp.DefaultProductId) && mfp.DefaultProductId != Guid.Empty) 
            {
               productList.Add(mfp.DefaultProductId);
            }
         }
         return productList;
      }

      public List<Guid> GetDefaultMfpUsers()
      {
         var usersList = new List<Guid>();
         foreach (var mfp in AppConfig.AdminConfig.MfpDevices)
         {
            // Uses the same rule as the product list, applied to DefaultUserId.
            if (!usersList.Contains(mfp.DefaultUserId) && mfp.DefaultUserId != Guid.Empty)
            {
               usersList.Add(mfp.DefaultUserId);
            }
         }
         return usersList;
      }

      /// <summary>
      /// Throws if the new credentials cannot authenticate, after restoring the previous ones, so
      /// callers must catch the failure.
      /// </summary>
      public void SwitchAccounts(string username, string password)
      {
         string oldUsername = AppConfig.User;
         string oldPassword = AppConfig.Pass;
         List<LoginInfo> oldLogins = AppApi.Logins;
         List<Product> oldProducts = AppApi.Products;
         AccountInfo oldAccountInfo = AppApi.Account;
         List<MfpConfig> oldMfpConfigs = AppConfig.AdminConfig.MfpDevices; 

         try
         {
            AppConfig.AdminConfig.User = username;
            AppConfig.AdminConfig.Pass = password;
            // Re-initializes the API with the new credentials; AppApi.Auth reports whether that
            // login worked.
            AppApi.Init(true);
            if (AppApi.Auth == false)
            {
               // Thrown inside the try so the catch below restores the previous credentials.
               throw new Exception("Not a valid Admin Account");
            }
            // Runs only after authentication succeeds, so every device's default product and user
            // ids are set to Guid.Empty only on a successful switch.
            AppConfig.AdminConfig.MfpDevices.ForEach(mfp =>
                     {
                        mfp.DefaultProductId = Guid.Empty;
                        mfp.DefaultUserId = Guid.Empty;
                     });
            return;
         }
         catch
         {
            // Writes back the credentials read at entry and re-initializes with them before
            // rethrowing, so OnPost reports the failure.
            AppConfig.AdminConfig.User = oldUsername;
            AppConfig.AdminConfig.Pass = oldPassword;
            AppApi.Init(true);
            throw;
         }
      }
   }
}
