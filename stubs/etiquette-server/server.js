// Stand-in for the outside ordering service that the plug-in talks to over socket.io,
// for local runs and tests. Not the real service.
//
// Usage: node server.js [port]   (default 3000; 0 picks a free port)
// stdout, one line each:
//   listening <port>
//   connected <socket.id> Authorization=<header value, empty if none>
//   disconnected <socket.id>
//   {"event":"<name>","args":[...]}      for each event a client sends
//   error <message>                      for a stdin line whose JSON does not parse
// stdin, one command a line: EVENT  or  EVENT <JSON>  -> emitted to every connected client.
'use strict';
const http = require('http');
const readline = require('readline');
const { Server } = require('socket.io');

const port = process.argv[2] === undefined ? 3000 : Number(process.argv[2]);
const httpServer = http.createServer();
const io = new Server(httpServer, { path: '/socket.io' });

io.on('connection', (socket) => {
  console.log(`connected ${socket.id} Authorization=${socket.handshake.headers.authorization || ''}`);
  socket.onAny((event, ...args) => console.log(JSON.stringify({ event, args })));
  socket.on('disconnect', () => console.log(`disconnected ${socket.id}`));
});

httpServer.listen(port, '127.0.0.1', () => console.log(`listening ${httpServer.address().port}`));

// Stdin closing just ends the reading; the server keeps running until a signal.
readline.createInterface({ input: process.stdin }).on('line', (line) => {
  const text = line.trim();
  if (!text) return;
  const space = text.search(/\s/);
  const event = space < 0 ? text : text.slice(0, space);
  const json = space < 0 ? '' : text.slice(space + 1).trim();
  if (!json) { io.emit(event); return; }
  let arg;
  try { arg = JSON.parse(json); } catch (e) { console.log(`error ${e.message}`); return; }
  io.emit(event, arg);
});

function shutdown() {
  io.close();
  process.exit(0);
}
process.on('SIGTERM', shutdown);
process.on('SIGINT', shutdown);
