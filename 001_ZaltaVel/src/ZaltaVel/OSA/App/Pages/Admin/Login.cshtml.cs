/*
 * Razor page handlers for admin sign-in. A post is checked against the fax API as a SuperUser of
 * the loaded account. If no admin credentials or API authentication exist yet, the typed
 * credentials are stored and the API is initialised with them. On success a four-hour,
 * non-persistent cookie with an Admin role claim is issued; on failure the user is sent back with
 * an "invalid" flag.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using WF.SDK.Models;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace ZaltaVel.OSA.App.Pages.Admin
{
    public class LoginModel : PageModel
    {
        public bool WasInvalidLogin { get; private set; }

        public void OnGet(string invalid = null)
        {
            // The flag is set only by the exact query value "invalid", which the failed-login
            // redirects add.
            WasInvalidLogin = invalid == "invalid";
        }

        public async Task<IActionResult> OnPostAsync()
        {
            // A missing field sends the user back without the invalid flag.
            if (!Request.Form.ContainsKey("username") || !Request.Form.ContainsKey("password"))
                return Redirect("/Admin/Login/");

            // Both values are trimmed, so leading or trailing spaces in a password are not sent.
            string username = ((string)Request.Form["username"]).Trim(),
                password = ((string)Request.Form["password"]).Trim();

            if (!AuthenticateAdmin(username, password))
            {
                WasInvalidLogin = true;
                return RedirectToPage("Login", new { invalid = "invalid" });
            }

            // If since the startup we don't have an appapi, or username/password get initialized with the manually entered credentials
            if (AppConfig.AdminConfig.User == "" || AppConfig.AdminConfig.Pass == "" || !AppApi.Auth)
            {
                // The entered credentials become the stored admin credentials before the API is
                // initialised, so initialisation uses them.
                AppConfig.AdminConfig.User = username;
                AppConfig.AdminConfig.Pass = password;
                AppApi.InitThreaded(true);
                // Initialisation still not authenticated counts as a failed login even though
                // AuthenticateAdmin passed.
                if (!AppApi.Auth)
                {
                    WasInvalidLogin = true;
                    return RedirectToPage("Login", new { invalid = "invalid" });
                }
            }


            var claims = new List<Claim>
            {
                new Claim(ClaimTypes.Name, username),
                new Claim(ClaimTypes.Role, "Admin"),
                new Claim("osa.admin.instance", AdminAuth.InstanceId)
            };

            var claimsIdentity = new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme);
            // A session cookie that the browser drops on close, valid for four hours from sign-in,
            // with refresh allowed.
            var authProperties = new AuthenticationProperties { AllowRefresh = true, ExpiresUtc = DateTimeOffset.UtcNow.AddHours(4), IsPersistent = false };

            await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(claimsIdentity), authProperties);

            return RedirectToPage("Defaults");
        }
        private bool AuthenticateAdmin(string username, string password)
        {
            var appApiAccount = AppApi.Account;
            // AccountId is passed as null when no account is loaded yet.
            var adminUser = AppApi.Authenticate_WithAccount(username, password, appApiAccount?.AccountId, UserRoleLevel.SuperUser);
            if (adminUser == null)
                return false;

            // With no default product configured, the account-level check alone decides.
            if (AppConfig.AdminConfig.DefaultProdId == Guid.Empty)
                return true;

            var adminUserProd = AppApi.Authenticate_WithProduct(username, password, AppConfig.AdminConfig.DefaultProdId, UserRoleLevel.SuperUser);
            // The product-level user replaces the account user only when found; a failed product
            // check still returns true, because adminUser is already non-null.
            if (adminUserProd != null)
                adminUser = adminUserProd;

            return adminUser != null;
        }
    }
}
