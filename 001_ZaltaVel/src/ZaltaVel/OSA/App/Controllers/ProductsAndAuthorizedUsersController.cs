using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;

namespace ZaltaVel.OSA.App.Controllers
{
	[Authorize]
	[Route("/Admin/Config/[controller]")]
	[ApiController]
	public class ProductsAndAuthorizedUsersController : ControllerBase
	{
		internal static readonly string Name = typeof(ProductsAndAuthorizedUsersController).Name.Replace("Controller", "");

		//  get config
		[HttpGet]
		public IActionResult Get()
		{
			string retJson = "{}";  //  The client currently expects a JSON object having at least one element
			if (AppApi.InitDone)
			{
				retJson = ConfigProductSelectorHelper.GetProductObjectsJson();
			}
			return Content(retJson, "application/json");
		}
	}
}
