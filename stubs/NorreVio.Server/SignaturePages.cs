// Stand-in of NorreVio's signature renderer, the part of the back end that publishes each signature.
// The signature's page (PageRoute) is the HTML the project's own SignatureHtmlGenerator makes from the
// signature's template and fields, with the derived fields as the client's preview computes them. Its
// image (ImageRoute) is the renderer's picture of that page, not rebuilt: a plain placeholder answers.
// The QR codes (QrCodeRoute, QrCodeWithImageRoute) are the payload's plain QR code, made with QRCoder;
// laying the image over the code is the renderer's work and is not done.
using System.Web;
using Microsoft.AspNetCore.Http.Features;
using NorreVio.Api.Contracts.Templates;
using NorreVio.Common.Configuration;
using NorreVio.Common.Routes.Api.Signature;
using NorreVio.Common.SignatureDataExtraction;
using NorreVio.Common.SignatureFields;
using NorreVio.Common.SignatureHtmlGeneration;
using QRCoder;

namespace NorreVio.Server;

public static class SignaturePages
{
    private const string Placeholder = """
        <svg xmlns="http://www.w3.org/2000/svg" width="576" height="100" viewBox="0 0 576 100">
        <rect width="576" height="100" fill="#f1f3f5" stroke="#adb5bd"/>
        <text x="288" y="55" text-anchor="middle" font-family="sans-serif" font-size="15" fill="#495057">Signature image (stand-in: the renderer is not rebuilt)</text>
        </svg>
        """;

    public static void Map(WebApplication app)
    {
        app.MapGet(PageRoute.Template, (Guid personId, Guid signatureId, HttpContext ctx, State state) =>
        {
            var self = new Uri($"{ctx.Request.Scheme}://{ctx.Request.Host}/");
            string? html;
            IDictionary<string, string> fields;
            lock (state.Lock)
            {
                var signature = state.Signatures.FirstOrDefault(s => s.Id == signatureId && s.PersonId == personId);
                if (signature == null) return Results.NotFound();
                html = ((TemplateDto?)state.StockTemplates.FirstOrDefault(t => t.Id == signature.TemplateId)
                        ?? state.CustomTemplates.FirstOrDefault(t => t.Id == signature.TemplateId))?.Html;
                // As the signature editor's preview: an address its organisation manages takes the organisation's field defaults.
                var owner = state.People.FirstOrDefault(p => p.PersonId == personId)?.EmailAddresses
                    .FirstOrDefault(e => e.Id == signature.EmailAddressId)?.OwnedBy;
                var managing = owner == personId ? null : state.Organizations.FirstOrDefault(o => o.Id == owner);
                fields = FieldDefaultsResolver.Resolve(signature.Fields, managing?.FieldDefaults ?? []);
            }
            if (html == null) return Results.NotFound();
            new SignatureDtoDataExtractor(new ApiEndpointConfiguration { Endpoint = self }).AddDerivedFields(fields);
            var page = new SignatureHtmlGenerator(Serilog.Log.Logger, new AppEndpointConfiguration { Endpoint = self }).Generate(html, fields);
            return Results.Content(page, "text/html; charset=utf-8");
        });

        app.MapGet(ImageRoute.Template, (Guid personId, Guid signatureId) => Results.Content(Placeholder, "image/svg+xml"));

        // The contracts FetchQrCodeRequestV1 and FetchQrCodeWithImageRequestV1 share these routes; the
        // image, which templates show with <img src>, goes first.
        app.MapGet(QrCodeRoute.Template, (HttpContext ctx) => QrCode(ctx)).WithOrder(-1);
        app.MapGet(QrCodeWithImageRoute.Template, (HttpContext ctx) => QrCode(ctx)).WithOrder(-1);
    }

    /// <summary>
    /// The QR code of the payload exactly as RazorRoute encoded it into the path: the raw segment,
    /// decoded once (the server's own decoding keeps '+' and "%2F", and would decode a "%25" twice).
    /// </summary>
    private static IResult QrCode(HttpContext ctx)
    {
        var rawPath = ctx.Features.Get<IHttpRequestFeature>()!.RawTarget.Split('?')[0];
        var payload = HttpUtility.UrlDecode(rawPath.Split('/')[3]);
        return Results.Bytes(PngByteQRCodeHelper.GetQRCode(payload, QRCodeGenerator.ECCLevel.Q, 5), "image/png");
    }
}
