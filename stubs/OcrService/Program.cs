// Stand-in of the business card recognition (OCR) service (dotnet run --project stubs/OcrService -- --urls http://127.0.0.1:5090):
// it takes a card's picture at /api/v2/ocr, as the service does, and recognizes nothing, answering with no fields.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
app.MapPost("/api/v2/ocr", () => Results.Json(new { merged = new object[0] }));
app.Run();
