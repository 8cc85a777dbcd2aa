/*
 * Admin page for the printer configurations (MfpConfig) kept in AppConfig.AdminConfig.MfpDevices.
 * OnGet fills select lists of products, users and configured printers, prepares a default new
 * printer as escaped JSON, and builds the URLs of two JSON controllers. OnPost reads the posted
 * form and either deletes printers by serial number or parses the form into a new MfpConfig. That
 * new config replaces any entry with the same serial number, and the admin config is then saved.
 * GetMfpConfig hands its parsed device to AddOrUpdateMfp through the _mfpDevice field, so it must
 * run first in the same request.
 */
using ZaltaVel.OSA.App.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WF.SDK.Models;

namespace ZaltaVel.OSA.App.Pages.Admin
{
    [Authorize()]
    public class MfpDevicesModel : PageModel
    {
        /// <summary>
        /// Used both as the value of the add entry in the printer list and as the key of the
        /// default new printer in CreatePrinterJson.
        /// </summary>
        public readonly string SelectOptionAddPrinterValue = "add";
        public string ProductsJsonPath, PrintersJsonPath, AddNewPrinterJson;
        public List<SelectListItem> Products, Users, Printers;
        public MfpConfig CurrentPrinter;
        
        /// <summary>
        /// Set only by GetMfpConfig, and null after it fails on required fields; Razor Pages
        /// creates a new page model per request, so this value does not carry over between
        /// requests.
        /// </summary>
        private MfpConfig _mfpDevice = null;

        public IActionResult OnGet()
        {
            // Gather list of products
            var MfpProducts = AppApi.Products;
            Products = new List<SelectListItem>();
            // An entry is preselected when it is the only product or is the configured default
            // product; sorting afterwards by display text keeps the Selected flags.
            foreach (var product in MfpProducts)
                Products.Add(new SelectListItem(product.Name, product.Id.ToString(), MfpProducts.Count == 1 || product.Id == AppConfig.AdminConfig.DefaultProdId));
            Products = Products.OrderBy(product => product.Text).ToList();

            // Gather list of users
            var MfpUsers = AppApi.Logins;
            Users = new List<SelectListItem>();
            foreach (var user in MfpUsers)
                Users.Add(new SelectListItem(user.UserName, user.Id.ToString(), MfpUsers.Count == 1 || user.Id == AppConfig.AdminConfig.DefaultUserId));

            // Configured Printers
            var printers = AppConfig.AdminConfig.MfpDevices;
            Printers = new List<SelectListItem>();
            // CurrentPrinter starts as the default new printer, and the add entry comes first in
            // the list, so the page opens in add mode.
            CurrentPrinter = CreateAddNewPrinter(); // Default to adding a new printer first
            // Backslashes are doubled before embedding; see FixUpJsonToEmbed.
            AddNewPrinterJson = FixUpJsonToEmbed(JsonConvert.SerializeObject(CurrentPrinter));
            Printers.Add(new SelectListItem("Add a new Printer", SelectOptionAddPrinterValue));
            foreach (var printer in printers)
            {
                var text = printer.Name;
                if (!string.IsNullOrEmpty(printer.Location))
                    text += " -- " + printer.Location;
                // Each option's value is the serial number, the same key used to replace and
                // delete on post; labels read like "Lobby -- Floor 2", or just the name when there
                // is no location.
                Printers.Add(new SelectListItem(text, printer.SerialNumber));
            }

            // Setup the Paths
            ProductsJsonPath = "/Admin/Config/" + ProductsAndAuthorizedUsersController.Name;
            // Both URLs follow the Name values of those controllers.
            PrintersJsonPath = "/Admin/Config/" + PrinterConfigController.Name;

            return Page();
        }

        public IActionResult OnPost()
        {
            var request = HttpContext.Request;
            var form = request.Form;

            // An empty form returns here, before the config save below.
            if (form == null || form.Count == 0)
                return new JsonResult(new { success = false, error = "Missing Required Fields" });

            JsonResult result;
            // Delete wins when the MfpDelete flag is set; any other post is an add or update.
            if (DeleteMfpButtonHit(form))
                result = DeleteMfp(form);
            else
                result = AddOrUpdateMfp(form);

            // Save once we are done
            AppConfig.AdminConfig.Save();

            return result;
        }

        private void RemoveMfpIfExists(string serialNumber)
        {
            // Matches are copied first so the removals don't change the list being enumerated;
            // every entry with that serial is removed, not just the first.
            var MfpsFromSerialNumber = AppConfig.AdminConfig.MfpDevices.Where(printer => printer.SerialNumber == serialNumber).ToList();
            MfpsFromSerialNumber.ForEach((mfp) => AppConfig.AdminConfig.MfpDevices.Remove(mfp));
        }

        private JsonResult AddOrUpdateMfp(Microsoft.AspNetCore.Http.IFormCollection form)
        {
            // On success the parsed device is in _mfpDevice; with a non-null error the device,
            // even if partly filled, is not stored.
            var error = GetMfpConfig(form);
            if (!string.IsNullOrEmpty(error) || _mfpDevice == null)
                return new JsonResult(new { success = false, error = error });

            // Removing then adding replaces the entry by serial number and moves it to the end of
            // the list.
            RemoveMfpIfExists(_mfpDevice.SerialNumber);
            AppConfig.AdminConfig.MfpDevices.Add(_mfpDevice);
            
            return new JsonResult(new { success = true, error = "Printer Config Saved." });
        }

        public bool DeleteMfpButtonHit(Microsoft.AspNetCore.Http.IFormCollection form)
        {
            if (form == null || form.Count == 0)
                return false;

            // Only the exact value "true" counts; "True" or "1" fall through to add or update.
            if (form.ContainsKey("MfpDelete") && form["MfpDelete"] == "true")
                return true;
            return false;
        }

        public JsonResult DeleteMfp(string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
                return new JsonResult(new { success = false, error = "Missing Required Fields" });

            // Succeeds even when no printer has that serial number; every match is removed.
            AppConfig.AdminConfig.MfpDevices.RemoveAll(printer => printer.SerialNumber == serialNumber);
            return new JsonResult(new { success = true, error = "Printer Deleted." });
        }
        public JsonResult DeleteMfp(Microsoft.AspNetCore.Http.IFormCollection form)
        {
            // A key that is present with an empty value passes this check and is rejected by the
            // string overload.
            if (!form.ContainsKey("MfpSerialNumber"))
                return new JsonResult(new { success = false, error = "Missing Required Fields" });

            var serialNumber = form["MfpSerialNumber"];
            return DeleteMfp((string)serialNumber);
        }

        public MfpConfig CreateAddNewPrinter()
        {
            var newPrinter = new MfpConfig();

            // Blank admin defaults become empty strings, not null, so the serialized new printer
            // has empty text fields.
            newPrinter.DefaultSubject = string.IsNullOrWhiteSpace(AppConfig.AdminConfig.DefaultSubject) ? "" : AppConfig.AdminConfig.DefaultSubject;
            newPrinter.DefaultCoverPageFrom = string.IsNullOrWhiteSpace(AppConfig.AdminConfig.DefaultCoverPageFrom) ? "" : AppConfig.AdminConfig.DefaultCoverPageFrom;
            newPrinter.EmailFeedback = string.IsNullOrWhiteSpace(AppConfig.AdminConfig.DefaultEmail) ? "" : AppConfig.AdminConfig.DefaultEmail;

            // Empty Guids are not copied, so these ids keep MfpConfig's own defaults.
            if (AppConfig.AdminConfig.DefaultProdId != Guid.Empty)
                newPrinter.DefaultProductId = AppConfig.AdminConfig.DefaultProdId;
            if (AppConfig.AdminConfig.DefaultUserId != Guid.Empty)
                newPrinter.DefaultUserId = AppConfig.AdminConfig.DefaultUserId;

            return newPrinter;
        }

        string FixUpJsonToEmbed(string jsonString)
        {
            // Only null passes through unchanged; any other string gets every backslash doubled,
            // so a serialized \" becomes \\" and survives one more round of unescaping when
            // embedded in the page.
            if (jsonString == null)
                return null;

            // Can't embed replaced string backslash in json, need to have it escaped at least once more, so we replace one more time
            return jsonString.Replace("\\", "\\\\");
        }

        public string CreatePrinterJson(List<MfpConfig> printers)
        {
            // Builds a JSON object by joining strings: each configured printer under its serial
            // number as raw text, then the default new printer under "add". The add entry always
            // comes last, so each printer entry can end with a comma without leaving a trailing
            // one; printers A1 and B2 give {"A1":{...},"B2":{...},"add":{...}}.
            string result = "{";

            foreach (var printer in printers)
            {
                string jsonString = JsonConvert.SerializeObject(printer);
                // Serial Number being the key to use, then comes the Json Object
                result += "\"" + printer.SerialNumber.ToString() + "\":" + jsonString + ",";
            }

            var newPrinter = CreateAddNewPrinter();

            string newPrinterJsonString = JsonConvert.SerializeObject(newPrinter);
            // Actually add the new printer config
            result += "\"" + SelectOptionAddPrinterValue + "\":" + newPrinterJsonString;

            result += "}";

            return result;
        }

        public string GetMfpConfig(Microsoft.AspNetCore.Http.IFormCollection form)
        {
            // Cleared first, so a call that fails on required fields leaves no device behind from
            // an earlier call.
            _mfpDevice = null;

            // The serial number must be present and non-empty; the user and product keys only need
            // to be present, because the Guid parses below check their values.
            if (form == null || form.Count == 0 || !form.ContainsKey("MfpSerialNumber") || string.IsNullOrEmpty(form["MfpSerialNumber"]) ||
                !form.ContainsKey("DefaultUser") || !form.ContainsKey("DefaultProduct"))
                return "Missing Required Fields";

            _mfpDevice = new MfpConfig();

            _mfpDevice.SerialNumber = (string)form["MfpSerialNumber"];
            // On a bad id the method returns with _mfpDevice already created and partly filled;
            // the caller rejects it by the error string, not by the null check.
            if (Guid.TryParse((string)form["DefaultUser"], out var defaultUser))
                _mfpDevice.DefaultUserId = defaultUser;
            else
                return "Invalid ID";
            if (Guid.TryParse((string)form["DefaultProduct"], out var defaultProduct))
                _mfpDevice.DefaultProductId = defaultProduct;
            else
                return "Invalid ID";

            // Optional fields are set only when their key is posted; absent keys leave MfpConfig's
            // defaults.
            if (form.ContainsKey("MfpName"))
                _mfpDevice.Name = (string)form["MfpName"];
            if (form.ContainsKey("MfpLocation"))
                _mfpDevice.Location = (string)form["MfpLocation"];
            if (form.ContainsKey("DefaultEmail"))
                _mfpDevice.EmailFeedback = (string)form["DefaultEmail"];
            if (form.ContainsKey("DefaultSubject"))
                _mfpDevice.DefaultSubject = (string)form["DefaultSubject"];
            if (form.ContainsKey("DefaultCoverPageFrom"))
                _mfpDevice.DefaultCoverPageFrom = (string)form["DefaultCoverPageFrom"];
            if (form.ContainsKey("MfpReference"))
                _mfpDevice.Reference = (string)form["MfpReference"];

            // Enum.TryParse accepts a member name or a numeric string; a value that fails to parse
            // leaves the setting at its default and raises no error.
            if (form.ContainsKey("AllowAccountContacts") && Enum.TryParse<MfpConfig.ShowContactState>((string)form["AllowAccountContacts"], out var accountState))
                _mfpDevice._showAccountContacts = accountState;

            if (form.ContainsKey("AllowProductContacts") && Enum.TryParse<MfpConfig.ShowContactState>((string)form["AllowProductContacts"], out var productState))
                _mfpDevice._showProductContacts = productState;

            if (form.ContainsKey("AllowUserContacts") && Enum.TryParse<MfpConfig.ShowContactState>((string)form["AllowUserContacts"], out var userState))
                _mfpDevice._showUserContacts = userState;

            // Null tells AddOrUpdateMfp that parsing succeeded.
            return null;
        }
    }
}
