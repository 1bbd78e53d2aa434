/*
 * Serves card templates over HTTP: a GET to api/v1/cardPrinting/templates, behind the local API
 * authorization attribute, awaits the injected card printing service and returns its templates
 * with 200 OK.
 */
namespace Zalleren.Net2.LocalWebApi.Controllers;

using System;



using System.Threading.Tasks;

using System.Web.Http;

using log4net;

using Zalleren.APIData.Net2.Net2Server;

using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;

using Zalleren.Net2.LocalWebApi.Auth;

[LocalWebApiAuthorize]
[RoutePrefix("api/v1/cardPrinting")]
public class CardPrintingController : ApiController
{
  private readonly ICardPrintingService cardPriningService;

  public CardPrintingController()
  {
  }

  public CardPrintingController(ICardPrintingService cardPriningService)
  {
    this.cardPriningService = cardPriningService;
  }

  [HttpGet]
  [Route("templates")]
  public async Task<IHttpActionResult> GetCardTemplates()
  {
    try
    {
      var templates = await this.cardPriningService.ViewCardTemplatesAsync();
      return this.Ok(templates);
    }
    catch (Exception ex)
    {
      // Any failure, including one thrown by the service, becomes a 400 whose body is only the
      // exception message.
      return this.BadRequest(ex.Message);
    }
  }
}
