using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.IO;
using Microsoft.Extensions.Configuration.KeyPerFile;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Primitives;
using Microsoft.Extensions.WebEncoders;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Xml.Serialization;
using System.Security.Claims;

namespace ZaltaVel.OSA.App
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // The scheme name "Cookies" must match the one passed to SignOutAsync in
            // ValidateAdminCookiePrincipal.
            services.AddAuthentication("Cookies")
                .AddCookie(options =>
                {
                    options.Cookie.Name = "ZaltaVel.OSA.Admin";
                    options.Cookie.HttpOnly = true;
                    options.Cookie.SameSite = SameSiteMode.Strict;
                    // The cookie is marked Secure only when the request came over HTTPS, so
                    // plain-HTTP deployments can still sign in.
                    options.Cookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
                    // With sliding expiration, activity renews the cookie; four idle hours end the
                    // session.
                    options.ExpireTimeSpan = TimeSpan.FromHours(4);
                    options.SlidingExpiration = true;
                    options.LoginPath = "/Admin/Login/";
                    // Denied access also lands on the login page.
                    options.AccessDeniedPath = "/Admin/Login/";
                    options.Events = new CookieAuthenticationEvents
                    {
                        OnValidatePrincipal = ValidateAdminCookiePrincipal
                    };
                });
            services.AddControllers();
            services.AddRazorPages();
            services.Configure<WebEncoderOptions>(options =>
            {
                // Allowing all Unicode ranges lets non-Latin text render as-is instead of as
                // numeric escapes; HTML-special characters are still encoded.
                options.TextEncoderSettings = new TextEncoderSettings(UnicodeRanges.All);
            });
        }

        // Redirect from pretty URL's to the administrator.
        // NOTE: This is NOT a user page. There is no POST or form to fill out.
        // So this is our own internal code instead of something like RestfulInfo.
        // So this is basically a short cut for our own admin page, not part of a user-facing API.
        public void HandlePrettyNameRoutes(IApplicationBuilder app)
        {
            var redirects = new Dictionary<string, string> {
                { "/admin", "/Admin/Login/" },
                { "/admin/", "/Admin/Login/" },
                { "/admin/login", "/Admin/Login/" },
            };

            app.Use(async (context, next) =>
            {
                // Lowercased so "/Admin" and "/ADMIN/" also match. Any other path continues down
                // the pipeline.
                string path = context.Request.Path.ToString().ToLower();

                if (redirects.TryGetValue(path, out string newPath))
                {
                    // The true flag makes this a permanent (301) redirect, which browsers may
                    // cache.
                    context.Response.Redirect(newPath + context.Request.QueryString, true);
                    return; // Stop the pipeline and don't redirect anymore
                }

                // Call the next middleware in the pipeline
                await next();
            });
        }

        private async Task ValidateAdminCookiePrincipal(CookieValidatePrincipalContext context)
        {
            // A cookie survives only if its "osa.admin.instance" claim equals AdminAuth.InstanceId
            // exactly. A missing claim gives null and fails, so a new InstanceId signs out every
            // existing admin cookie.
            string instanceId = context.Principal?.FindFirstValue("osa.admin.instance");
            if (string.Equals(instanceId, AdminAuth.InstanceId, StringComparison.Ordinal))
            {
                return;
            }

            context.RejectPrincipal();
            await context.HttpContext.SignOutAsync("Cookies");
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // Registered first, so these redirects run ahead of error handling, static files and
            // authentication.
            HandlePrettyNameRoutes(app);

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Error");
            }

            app.UseStaticFiles(new StaticFileOptions {
                OnPrepareResponse = (r) => {
                    // Substring(1) drops the leading dot. Only images, scripts and styles get the
                    // 30-minute cache (max-age=1800).
                    string extension = Path.GetExtension(r.File.PhysicalPath).ToLower().Substring(1);
                    if( extension == "jpg" || extension == "png" || extension == "gif" || extension == "js" || extension == "css" )
                    {
                        TimeSpan ts = new TimeSpan( 0, 30, 0 );
                        r.Context.Response.Headers.Add( new KeyValuePair<string, StringValues>( "Cache-Control", "max-age=" + ((int)ts.TotalSeconds).ToString() ) );
                    }
                }
            });

            app.UseRouting();

            // Must sit after UseRouting and before UseAuthorization and the endpoints, so
            // authorization sees the signed-in user.
            app.UseAuthentication();
            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                endpoints.MapRazorPages();
            });
        }
    }
}
