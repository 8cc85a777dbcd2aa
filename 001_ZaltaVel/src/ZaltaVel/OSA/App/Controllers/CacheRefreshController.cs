/*
 * Exposes the cache refresh to authorized users. GET returns the current status. POST starts a
 * background refresh and answers 202 Accepted when it began, or 409 Conflict when one was already
 * running, with the status in both cases.
 */
using ZaltaVel.OSA.App.Cache.Updater;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ZaltaVel.OSA.App.Controllers;

[ApiController]
[Authorize]
[Route("/Admin/Config/[controller]")]
public class CacheRefreshController : ControllerBase
{
    [HttpGet]
    public IActionResult Get()
    {
        return Ok(CacheUpdater.GetStatus());
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Post()
    {
        var started = CacheUpdater.TryStartRefresh();
        var status = CacheUpdater.GetStatus();

        return started ? Accepted(status) : StatusCode(StatusCodes.Status409Conflict, status);
    }

}
