# Stand-in for the video site, which can't be reached here: an HTTPS proxy on 127.0.0.1 answering as
# www.youtube.com from MEDIA_DIR (a folder per video id: title.txt and the stream files).
import http.server, json, os, ssl, subprocess, sys, urllib.parse
media, port = sys.argv[1:]
subprocess.run(['openssl', 'req', '-x509', '-nodes', '-subj', '/CN=www.youtube.com', '-keyout', media + '/key.pem',
               '-out', media + '/cert.pem'], check=True, capture_output=True)
tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
tls.load_cert_chain(media + '/cert.pem', media + '/key.pem')

def stream(vid, itag, name):
    path = f'{media}/{vid}/{name}'
    probe = json.loads(subprocess.check_output(['ffprobe', '-v', 'error', '-show_streams', '-show_format', '-of', 'json', path]))
    s = probe['streams'][0]
    codec = {'h264': 'avc1.4d401e', 'aac': 'mp4a.40.2'}.get(s['codec_name'], s['codec_name'])
    return {'itag': itag, 'url': f'https://www.youtube.com/media/{vid}/{name}', 'bitrate': int(probe['format']['bit_rate']),
            'mimeType': f'{"video" if "width" in s else "audio"}/{"webm" if name.endswith("webm") else "mp4"}; codecs="{codec}"',
            'contentLength': str(os.path.getsize(path)),
            **({'qualityLabel': f"{s['height']}p"} if 'width' in s else {})}

class Site(http.server.BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        self.connection = tls.wrap_socket(self.connection, server_side=True)
        self.rfile, self.wfile = self.connection.makefile('rb'), self.connection.makefile('wb')

    def reply(self, body):
        body = body if isinstance(body, bytes) else json.dumps(body).encode()
        self.send_response(200)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urllib.parse.urlparse(self.path)
        query = dict(urllib.parse.parse_qsl(url.query))
        if url.path == '/sw.js_data':
            return self.reply(b")]}'" + json.dumps([[0, 0, [[[0] * 13 + ['visitor']]]]]).encode())
        if url.path == '/watch':
            return self.reply(f'<meta property="og:url" content="/watch?v={query["v"]}"><div id="player">'.encode())
        data = open(media + url.path[6:], 'rb').read()
        start, end = map(int, query.get('range', f'0-{len(data)}').split('-'))
        self.reply(data[start:end + 1])

    def do_POST(self):
        vid = json.loads(self.rfile.read(int(self.headers['Content-Length'])))['videoId']
        if not os.path.isfile(f'{media}/{vid}/title.txt'):
            return self.reply({'playabilityStatus': {'status': 'ERROR', 'reason': 'Unavailable'}})
        streams = [stream(vid, 100 + i, name) for i, name in enumerate(sorted(os.listdir(f'{media}/{vid}'))) if name != 'title.txt']
        self.reply({'playabilityStatus': {'status': 'OK'}, 'streamingData': {'adaptiveFormats': streams},
                    'videoDetails': {'videoId': vid, 'title': open(f'{media}/{vid}/title.txt').read().strip(), 'author': vid,
                                     'channelId': 'UC' + vid * 2},
                    'microformat': {'playerMicroformatRenderer': {'uploadDate': '2000-01-01'}}})

http.server.ThreadingHTTPServer(('127.0.0.1', int(port)), Site).serve_forever()
