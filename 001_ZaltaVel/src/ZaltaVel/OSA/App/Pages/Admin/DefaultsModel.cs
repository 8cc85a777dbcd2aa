/*
 * Shows and saves the admin defaults: the default product and user, the default email, subject and
 * cover-page sender, whether any MFP is allowed, and which contact lists are shown. OnGet resolves
 * the saved product and user against the lists AppApi currently holds, and falls back to the only
 * entry when a list has exactly one item. OnPost copies the posted text fields, accepts a product
 * or user ID only if it parses and exists in the current AppApi list, treats missing checkbox keys
 * as false, and saves AdminConfig once at the end.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using WF.SDK.Models;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Authorization;
using ZaltaVel.OSA.App.Controllers;

namespace ZaltaVel.OSA.App.Pages.Admin
{
   /// <summary>
   /// Only authenticated users can view or change these defaults.
   /// </summary>
   [Authorize]
   public class DefaultsModel : PageModel
   {
      /// <summary>
      /// These stay empty strings when no product or user could be resolved.
      /// </summary>
      public string DefaultProductId { get; private set; } = "";
      public string DefaultUserId { get; private set; } = "";
      public string ProductsJsonPath { get; private set; }

      public IActionResult OnGet()
      {
         var products = AppApi.Products;
         if (products != null && products.Count > 0)
         {
            // A saved ID that matches no current product is ignored. If exactly one product
            // exists, that product becomes the default instead.
            Product defaultProduct = products.FirstOrDefault(product => product.Id == AppConfig.AdminConfig.DefaultProdId);
            if (defaultProduct == null && products.Count == 1)
            {
               defaultProduct = products[0];
            }

            if (defaultProduct != null)
            {
               DefaultProductId = defaultProduct.Id.ToString();
            }
         }
         
         var logins = AppApi.Logins;
         if (logins != null && logins.Count > 0)
         {
            LoginInfo defaultUser = logins.FirstOrDefault(user => user.Id == AppConfig.AdminConfig.DefaultUserId);
            if (defaultUser == null && logins.Count == 1)
            {
               defaultUser = logins[0];
            }

            if (defaultUser != null)
            {
               DefaultUserId = defaultUser.Id.ToString();
            }
         }

         // The page gets the products-and-users endpoint path built from that controller's Name.
         ProductsJsonPath = "/Admin/Config/" + ProductsAndAuthorizedUsersController.Name;
         
         return Page();
      }

      public IActionResult OnPost()
      {
         var request = HttpContext.Request;
         var form = request.Form;

         // setting basic admin configs
         if (form.ContainsKey("DefaultEmail"))
         {
            var newDefaultEmail = form["DefaultEmail"];
            if (newDefaultEmail != AppConfig.AdminConfig.DefaultEmail)
            {
               AppConfig.AdminConfig.DefaultEmail = newDefaultEmail;
            }
         }

         if (form.ContainsKey("DefaultSubject"))
         {
            var newDefaultSubject = form["DefaultSubject"];
            if (newDefaultSubject != AppConfig.AdminConfig.DefaultSubject)
            {
               AppConfig.AdminConfig.DefaultSubject = newDefaultSubject;
            }
         }

         if (form.ContainsKey("DefaultCoverPageFrom"))
         {
            var newDefaultCoverPageFrom = form["DefaultCoverPageFrom"];
            if (newDefaultCoverPageFrom != AppConfig.AdminConfig.DefaultCoverPageFrom)
            {
               AppConfig.AdminConfig.DefaultCoverPageFrom = newDefaultCoverPageFrom;
            }
         }

         // A value that does not parse as a GUID throws and is swallowed by the empty catch, which
         // leaves the saved default unchanged. When the field is absent, the default is cleared to
         // Guid.Empty.
         if (form.ContainsKey("DefaultProduct"))
         {
            var newDefaultProduct = form["DefaultProduct"];
            var newProductGuid = Guid.Empty;
            try
            {
               // The new ID is stored only if it is non-empty, differs from the saved one, and
               // matches a product in AppApi.Products.
               newProductGuid = Guid.Parse(newDefaultProduct);
               if (newProductGuid.ToString() != AppConfig.AdminConfig.DefaultProdId.ToString() &&
                  newProductGuid != Guid.Empty &&
                  AppApi.Products.Count((product) => product.Id == newProductGuid) > 0)
               {
                  AppConfig.AdminConfig.DefaultProdId = newProductGuid;
               }
            }
            catch
            {
            }
         }
         else
         {
            // When no product is posted, the default product is cleared.
            AppConfig.AdminConfig.DefaultProdId = Guid.Empty;
         }

         // User selection follows the same rules as the product, checked against AppApi.Logins.
         if (form.ContainsKey("DefaultUser"))
         {
            var newDefaultUser = form["DefaultUser"];
            var newUserGuid = Guid.Empty;
            try
            {
               newUserGuid = Guid.Parse(newDefaultUser);
               if (newUserGuid.ToString() != AppConfig.AdminConfig.DefaultUserId.ToString() &&
                  newUserGuid != Guid.Empty &&
                  AppApi.Logins.Count((login) => login.Id == newUserGuid) > 0)
               {
                  AppConfig.AdminConfig.DefaultUserId = newUserGuid;
               }
            }
            catch
            {
            }
         }
         else
         {
            AppConfig.AdminConfig.DefaultUserId = Guid.Empty;
         }

         // The box counts as ticked when its key is present, so an unticked box turns the setting
         // off.
         var newAllowAnyMfp = form.ContainsKey("AllowAllMfp");
         if (newAllowAnyMfp != AppConfig.AdminConfig.AllowAnyMfp)
         {
            AppConfig.AdminConfig.AllowAnyMfp = newAllowAnyMfp;
         }

         // Each contact type is shown only when the master AllowContacts box is also posted. For
         // example, AllowAccountContacts without AllowContacts gives false.
         var newShowContacts = form.ContainsKey("AllowContacts");
         AppConfig.AdminConfig.DefaultShowAccountContacts = newShowContacts && form.ContainsKey("AllowAccountContacts");
         AppConfig.AdminConfig.DefaultShowProductContacts = newShowContacts && form.ContainsKey("AllowProductContacts");
         AppConfig.AdminConfig.DefaultShowUserContacts = newShowContacts && form.ContainsKey("AllowUserContacts");

         // All changes above are persisted in this single Save call.
         AppConfig.AdminConfig.Save();

         // Success is reported whenever Save returns, including when invalid IDs were silently
         // ignored.
         return new JsonResult(new { success = true, message = "Account Config Saved."});
      }
   }
}
