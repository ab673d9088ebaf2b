// Stand-in for the company's cloud API, https://{tenant}.gtiiot.example/api/v1/ (and the
// gtiiot-dev / gtiiot-test servers), which can't be reached from here. It is not that service:
// it holds its users and firmware files in the dados folder and its tokens in memory, and answers
// the four routes the program calls. It is also the HTTP proxy the program is pointed at through
// https_proxy: CONNECT to one of the three API domains is tunnelled to its own HTTPS listener,
// CONNECT to any other host goes straight to that host. stubs/with-server.sh starts it.
//
// Settings (command line --Name value, or environment): AccessTtlSeconds, the access token's
// lifetime (3600); CertDir, where the self-signed certificate is made once (cert); PortFile,
// where the proxy's port is written once it listens; ProxyPort (0: any free port).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

(string Sufixo, string Servidor)[] dominios =
    [("gtiiot.example", "prod"), ("gtiiot-dev.example", "dev"), ("gtiiot-test.example", "test")];
const int ttlRefresh = 7 * 24 * 3600;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var config = builder.Configuration;
int ttlAcesso = config.GetValue("AccessTtlSeconds", 3600);
var certificado = Certificado(config["CertDir"] ?? "cert");
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0, l => l.UseHttps(certificado)));

var pastaDados = Path.Combine(AppContext.BaseDirectory, "dados");
var pastaFirmware = Path.Combine(pastaDados, "firmware");
var usuarios = JsonSerializer.Deserialize<List<Usuario>>(File.ReadAllText(Path.Combine(pastaDados, "usuarios.json")))!;
var acessos = new ConcurrentDictionary<string, (Usuario Usuario, DateTimeOffset ExpiresAt)>();
var refreshes = new ConcurrentDictionary<string, Usuario>();

var app = builder.Build();

app.MapPost("/api/v1/auth/login", (HttpRequest req, Credenciais corpo) =>
{
    var usuario = usuarios.FirstOrDefault(u => DoHost(req, u) &&
        u.Username == corpo.username && u.Password == corpo.password);
    if (usuario is null)
    {
        return Recusar();
    }

    var refresh = Token();
    refreshes[refresh] = usuario;
    return Emitir(usuario, refresh);
});

// Only the access token is renewed: the answer carries no refresh token, so the client keeps its own.
app.MapPost("/api/v1/auth/refresh", (HttpRequest req, Renovacao corpo) =>
    refreshes.TryGetValue(corpo.RefreshToken ?? "", out var usuario) && DoHost(req, usuario)
        ? Emitir(usuario, "")
        : Recusar());

app.MapGet("/api/v1/firmware-flasher/firmware-versions", (HttpRequest req, string sensor_type) =>
{
    var token = req.Headers.Authorization.ToString();
    if (!token.StartsWith("Bearer ") ||
        !acessos.TryGetValue(token["Bearer ".Length..], out var acesso) ||
        acesso.ExpiresAt <= DateTimeOffset.UtcNow ||
        !DoHost(req, acesso.Usuario))
    {
        return Recusar();
    }

    var prefixo = sensor_type + "_";
    var versoes = Directory.GetFiles(pastaFirmware)
        .Select(Path.GetFileName)
        .Where(a => a!.StartsWith(prefixo) && a.EndsWith(".bin"))
        .Order()
        .Select(a => new { Version = a![prefixo.Length..^".bin".Length], FileName = a });
    return Results.Json(new { Ok = true, Results = versoes });
});

app.MapGet("/api/v1/sensor/firmware/{arquivo}", (string arquivo) =>
{
    var caminho = Path.Combine(pastaFirmware, Path.GetFileName(arquivo));
    return File.Exists(caminho) ? Results.File(caminho, "application/octet-stream") : Results.NotFound();
});

await app.StartAsync();
var portaHttps = new Uri(app.Services.GetRequiredService<IServer>()
    .Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;

var proxy = new TcpListener(IPAddress.Loopback, config.GetValue("ProxyPort", 0));
proxy.Start();
var portaProxy = ((IPEndPoint)proxy.LocalEndpoint).Port;
Console.WriteLine($"proxy em 127.0.0.1:{portaProxy}, API em https://127.0.0.1:{portaHttps}");
if (config["PortFile"] is string arquivoPorta)
{
    File.WriteAllText(arquivoPorta, portaProxy.ToString());
}

try
{
    while (true)
    {
        var cliente = await proxy.AcceptTcpClientAsync(app.Lifetime.ApplicationStopping);
        _ = Tunel(cliente);
    }
}
catch (OperationCanceledException)
{
}

proxy.Stop();
await app.StopAsync();

// The host names the server (prod, dev or test) and the tenant; a user or token belongs to both.
bool DoHost(HttpRequest req, Usuario usuario)
{
    var host = req.Host.Host;
    return dominios.Any(d => d.Servidor == usuario.Server &&
        host.Equals(usuario.Tenant + "." + d.Sufixo, StringComparison.OrdinalIgnoreCase));
}

IResult Emitir(Usuario usuario, string refresh)
{
    var token = Token();
    var expira = DateTimeOffset.UtcNow.AddSeconds(ttlAcesso);
    acessos[token] = (usuario, expira);
    return Results.Json(new
    {
        Ok = true,
        AccessToken = token,
        RefreshToken = refresh,
        ExpiresAt = expira,
        AccessTtlSeconds = ttlAcesso,
        RefreshTtlSeconds = refresh == "" ? 0 : ttlRefresh,
        Tenant = new { Subdomain = usuario.Tenant },
        User = new { usuario.DisplayName }
    });
}

static IResult Recusar() => Results.Json(new { Ok = false }, statusCode: StatusCodes.Status401Unauthorized);

static string Token() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

async Task Tunel(TcpClient cliente)
{
    using (cliente)
    {
        var entrada = cliente.GetStream();
        try
        {
            var pedido = (await LerCabecalho(entrada)).Split(' ');
            if (pedido.Length < 2 || pedido[0] != "CONNECT")
            {
                await Responder(entrada, "405 Method Not Allowed");
                return;
            }

            var separador = pedido[1].LastIndexOf(':');
            var host = pedido[1][..separador];
            var porta = int.Parse(pedido[1][(separador + 1)..]);
            var daApi = dominios.Any(d => host.EndsWith("." + d.Sufixo, StringComparison.OrdinalIgnoreCase));

            using var destino = new TcpClient();
            await destino.ConnectAsync(daApi ? "127.0.0.1" : host, daApi ? portaHttps : porta);
            await Responder(entrada, "200 Connection established");
            var saida = destino.GetStream();
            await Task.WhenAny(entrada.CopyToAsync(saida), saida.CopyToAsync(entrada));
        }
        catch (Exception e) when (e is IOException or SocketException or FormatException or ArgumentException)
        {
            await Responder(entrada, "502 Bad Gateway").ContinueWith(_ => { });
        }
    }
}

static async Task<string> LerCabecalho(NetworkStream entrada)
{
    var cabecalho = new StringBuilder();
    var byteLido = new byte[1];
    while (cabecalho.Length < 8192 && !cabecalho.ToString().EndsWith("\r\n\r\n"))
    {
        if (await entrada.ReadAsync(byteLido) == 0)
        {
            throw new IOException("conexão fechada no cabeçalho");
        }

        cabecalho.Append((char)byteLido[0]);
    }

    return cabecalho.ToString();
}

static Task Responder(NetworkStream entrada, string status) =>
    entrada.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\n\r\n")).AsTask();

// Made once for the three wildcard domains and kept in CertDir; api.crt is what with-server.sh
// has Mono trust.
X509Certificate2 Certificado(string pasta)
{
    var pfx = Path.Combine(pasta, "api.pfx");
    if (!File.Exists(pfx))
    {
        Directory.CreateDirectory(pasta);
        using var rsa = RSA.Create(2048);
        // A name of its own, so a trust store that holds an older one still finds this one.
        var pedido = new CertificateRequest("CN=gtiiot stand-in API " + Guid.NewGuid().ToString("N"),
            rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var nomes = new SubjectAlternativeNameBuilder();
        foreach (var dominio in dominios)
        {
            nomes.AddDnsName("*." + dominio.Sufixo);
        }

        pedido.CertificateExtensions.Add(nomes.Build());
        pedido.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        pedido.CertificateExtensions.Add(new X509KeyUsageExtension(
            X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, false));
        pedido.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        using var certificado = pedido.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        File.WriteAllBytes(pfx, certificado.Export(X509ContentType.Pfx));
        File.WriteAllText(Path.Combine(pasta, "api.crt"), certificado.ExportCertificatePem());
    }

    return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
}

record Usuario(string Server, string Tenant, string Username, string Password, string DisplayName);
record Credenciais(string? username, string? password);
record Renovacao(string? RefreshToken);
