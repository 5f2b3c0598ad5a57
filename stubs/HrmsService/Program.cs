// Stand-in for the company's HRMS web service: the SOAP operations at /WebServices/Service.asmx
// and POST /WebServices/UploadImgHandler, over data seeded from seed.json; attendance, images and
// logs are kept in memory. Start: dotnet run --project stubs/HrmsService --urls http://127.0.0.1:PORT
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using PelvoVio.Droid.WebReference;
using SoapCore;

namespace HrmsService
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSingleton(HrmsData.Load(Path.Combine(System.AppContext.BaseDirectory, "seed.json")));
            builder.Services.AddSingleton<ServiceSoap, Hrms>();
            builder.Services.AddSoapCore();
            var app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<ServiceSoap>("/WebServices/Service.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
            app.MapPost("/WebServices/UploadImgHandler", async (HttpRequest request, HrmsData data) =>
            {
                var form = await request.ReadFormAsync();
                var file = form.Files["file"];
                if (file == null)
                    return Results.BadRequest("No file.");
                var stored = new MemoryStream();
                await file.CopyToAsync(stored);
                return Results.Text(data.StoreUpload(request.Query["userUID"], Path.GetExtension(file.FileName.Trim('"')), stored.ToArray()));
            });
            return app;
        }
    }
}
