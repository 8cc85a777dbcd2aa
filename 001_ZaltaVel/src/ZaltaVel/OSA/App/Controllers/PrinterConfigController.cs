/*
 * Serves the admin printer configuration as one JSON object keyed by each configured device's
 * serial number, with each device serialized by Newtonsoft.Json, and returns an empty object until
 * AppApi reports its initialisation done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using WF.SDK.Mgt.Models;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Authorization;

namespace ZaltaVel.OSA.App.Controllers
{
	[Authorize]
	[Route("/Admin/Config/[controller]")]
	[ApiController]
	public class PrinterConfigController : ControllerBase
	{
		/// <summary>
		/// Removing "Controller" from the type name yields "PrinterConfig".
		/// </summary>
		internal static readonly string Name = typeof(PrinterConfigController).Name.Replace("Controller", "");

		//  get config
		[HttpGet]
		public IActionResult Get()
		{
			string printersJson = "{}";  //  The client currently expects a JSON object having at least one element
			if (AppApi.InitDone)
			{
				printersJson = GetPrinterJson();
			}
			return Content(printersJson, "application/json");
		}

		private string GetPrinterJson()
		{
			List<MfpConfig> printers = AppConfig.AdminConfig.MfpDevices;
			// Two devices with serials A1 and B2 produce { "A1": {...},"B2": {...} }; with no
			// devices the result is "{  }".
			IEnumerable<string> arr = from printer in printers select "\"" + printer.SerialNumber + "\": " + Newtonsoft.Json.JsonConvert.SerializeObject(printer);
			return "{ " + String.Join(",", arr) + " }";
		}	
	}
}
