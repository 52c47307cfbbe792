// Stand-in for the game server: the login, main-menu, points-transfer and game endpoints under
// /api/app and the Socket.IO round clock, all in memory and seeded from data.json.
'use strict';
const http = require('http');
const express = require('express');
const { Server } = require('socket.io');
const seed = require('./data.json');

const PORT = Number(process.env.PORT) || 5055;
const ROUND = Number(process.env.ROUND) || 60; // betting-phase seconds of every game
const RESULT = Number(process.env.RESULT) || 10; // 7 Up 7 Down result-phase seconds
const BASE = '/api/app';
const SEVEN = '7 Up 7 Down';
const BINGO = 'Bingo';

// Draws come from mulberry32 when SEED is set, so a run repeats; from Math.random otherwise.
function mulberry32(a) {
  return () => {
    a = (a + 0x6d2b79f5) | 0;
    let t = Math.imul(a ^ (a >>> 15), 1 | a);
    t = (t + Math.imul(t ^ (t >>> 7), 61 | t)) ^ t;
    return ((t ^ (t >>> 14)) >>> 0) / 4294967296;
  };
}
const random = process.env.SEED === undefined ? Math.random : mulberry32(Number(process.env.SEED) || 0);
const int = (lo, hi) => lo + Math.floor(random() * (hi - lo + 1));
let lastId = 0;
const newId = () => 'f' + (++lastId).toString(16).padStart(23, '0'); // Mongo-like ids

// Payout rules (the client shows none; it only displays the win amount the server reports).
const RULES = {
  // 12 spots, the drawn one pays 10x; the centre ball's sprite index is the spot's, 0-based.
  'Titli Sorrat': { draw: () => int(1, 12), random: (n) => n - 1, win: (e, n) => (e.drawno === n ? e.qty * 10 : 0) },
  // Numbers 0-9, the drawn one pays 10x (the number of spots).
  'Joker Bonus': { draw: () => int(0, 9), random: (n) => n, win: (e, n) => (e.drawno === n ? e.qty * 10 : 0) },
  'Giant Jackpot': { draw: () => int(0, 9), random: (n) => n, win: (e, n) => (e.drawno === n ? e.qty * 10 : 0) },
  // Card 1-13: "7up" wins above 7, "7down" below, a 7 loses both; a win pays 2x.
  [SEVEN]: { draw: () => int(1, 13), random: (n) => n, win: (e, n) => ((e.label === '7up' && n > 7) || (e.label === '7down' && n < 7) ? e.qty * 2 : 0) },
  // Bingo is drawn per player by /startResult: five of 1-25 (every card holds 1-25); each drawn
  // number of a bet spot pays 4x its stake, and a joker booster (one draw in five) doubles that.
  [BINGO]: { numbers: 25, pay: 4 },
};

// ---- State ----
const users = seed.users.map((u) => ({ ...u, loggedIn: false, deviceId: null, locationSaved: false, pending: {} }));
const byId = (id) => users.find((u) => u._id === id);
const byLogin = (id) => users.find((u) => u.id === id);
const transfers = [];
const games = seed.games.map((g) => {
  const game = { ...g, rule: RULES[g.gameName], phase: 'bet', left: ROUND, round: newRound(), results: [], tickets: [] };
  for (const h of seed.history[g.gameName] || []) {
    game.results.push(g.gameName === BINGO ? { _id: newId(), ...h } : result(game, newId(), h));
  }
  return game;
});
const gameById = (id) => games.find((g) => g.gameId === id);

function newRound() {
  return { id: newId(), bets: {}, settled: false };
}
// booster stays 1: none of these games' clients gives it a meaning.
function result(g, id, drawno) {
  return { _id: id, drawno, booster: 1, randomvalue: g.rule.random(drawno), wins: {} };
}
const pending = (u, g) => u.pending[g.gameId] || 0;
const addPending = (u, g, amount) => (u.pending[g.gameId] = pending(u, g) + amount);

// ---- The round clock: every second each game counts down; the draw is settled at 3 s left, so a
// client whose own count runs up to a second ahead finds it settled when it shows 2 ----
const mmss = (s) => `${String(Math.floor(s / 60)).padStart(2, '0')}:${String(s % 60).padStart(2, '0')}`;

function tick(g) {
  if (--g.left < 0) {
    if (g.phase === 'bet' && g.gameName === SEVEN) {
      g.phase = 'result';
      g.left = RESULT - 1;
    } else {
      g.phase = 'bet';
      g.left = ROUND - 1;
      g.round = newRound();
    }
  }
  if (g.phase === 'bet' && g.left <= 3 && !g.round.settled && g.rule.draw) settle(g);
  io.to(g.gameId).emit('timer', { gameId: g.gameId, time: mmss(g.left), type: g.phase });
}

function settle(g) {
  const r = g.round;
  const res = result(g, r.id, g.rule.draw());
  for (const [userId, entries] of Object.entries(r.bets)) {
    const win = Math.floor(entries.reduce((sum, e) => sum + g.rule.win(e, res.drawno), 0));
    res.wins[userId] = win;
    if (win > 0) addPending(byId(userId), g, win);
  }
  r.settled = true;
  g.results.push(res);
}

// The shape the clients read for a draw; 7 Up 7 Down sends its card as a string.
const drawOut = (g, r) => ({ _id: r._id, drawno: g.gameName === SEVEN ? String(r.drawno) : r.drawno, booster: r.booster, randomvalue: r.randomvalue });
const bingoOut = (r) => ({ _id: r._id, drawno: r.drawresults.join('-'), drawresults: r.drawresults.map(String), booster: r.booster });

// ---- HTTP ----
const app = express();
const api = express.Router();
app.use(express.json());
app.use(BASE, api);

const ok = (res, body) => res.json({ success: true, ...body });
const fail = (res, message) => res.json({ success: false, message });

// Looks up the user and game a request names; answers the failure itself and returns null.
function find(res, userId, gameId) {
  const u = byId(userId);
  const g = gameById(gameId);
  if (!u) fail(res, 'User not found');
  else if (gameId !== undefined && !g) fail(res, 'Game not found');
  else return { u, g };
  return null;
}
function findGame(res, gameId) {
  const g = gameById(gameId);
  if (!g) fail(res, 'Game not found');
  return g;
}

// Login: the id form sends {id: "SELSAVIO"+digits, ...}, the browser login {username, ...}.
api.post('/login', (req, res) => {
  const { id, username, password, deviceId } = req.body;
  const u = byLogin(id ?? username);
  if (!u || u.password !== password) return fail(res, 'Check UserId and Password');
  if (u.loggedIn && u.deviceId !== deviceId) return fail(res, 'User Already Login?');
  Object.assign(u, { loggedIn: true, deviceId, locationSaved: false, token: newId() });
  ok(res, {
    message: 'Login successful',
    token: u.token,
    userRole: u.role,
    _id: u._id,
    adminId: seed.adminId,
    redirectUrl: `${req.protocol}://${req.get('host')}${BASE}/location?userId=${u._id}`,
    games: games.map(({ gameIndex, gameName, gameId }) => ({ gameIndex, gameName, gameId })),
  });
});

api.get('/logout', (req, res) => {
  const c = find(res, req.query.id);
  if (!c) return;
  Object.assign(c.u, { loggedIn: false, deviceId: null, token: null });
  ok(res, { message: 'Logged out' });
});

api.get('/getbalance', (req, res) => {
  const c = find(res, req.query.id);
  if (c) ok(res, { balance: c.u.balance });
});

// The page the login's redirectUrl opens in the browser: it records the location as saved.
api.get('/location', (req, res) => {
  const u = byId(req.query.userId);
  if (!u) return res.status(404).type('html').send('<p>Unknown user</p>');
  u.locationSaved = true;
  res.type('html').send('<p>Location saved. You can close this window.</p>');
});

api.get('/location-status', (req, res) => {
  const c = find(res, req.query.userId);
  if (c) ok(res, { locationSaved: c.u.locationSaved });
});

// ---- Points transfer ----
const transferRow = (t, other) => ({ _id: t._id, username: byId(t[other]).id, amount: t.amount, status: t.status });

api.get('/getreceivables', (req, res) => {
  const c = find(res, req.query.id);
  if (c) ok(res, { data: transfers.filter((t) => t.to === c.u._id).map((t) => transferRow(t, 'from')) });
});

api.get('/gettransferables', (req, res) => {
  const c = find(res, req.query.id);
  if (c) ok(res, { data: transfers.filter((t) => t.from === c.u._id).map((t) => transferRow(t, 'to')) });
});

api.post('/transferpoints', (req, res) => {
  const { userId, receiverId, amount } = req.body;
  const c = find(res, userId);
  if (!c) return;
  const to = byLogin(receiverId);
  const value = Number(amount);
  if (!to) return fail(res, 'Receiver not found');
  if (to === c.u) return fail(res, 'Cannot transfer points to yourself');
  if (!(value > 0)) return fail(res, 'Amount must be greater than 0');
  if (value > c.u.balance) return fail(res, 'Insufficient balance');
  c.u.balance -= value;
  transfers.push({ _id: newId(), from: c.u._id, to: to._id, amount: value, status: 'pending' });
  ok(res, { message: `${value} points sent to ${to.id}` });
});

// ---- Games: clock, history, results ----
api.get('/gettimer', (req, res) => {
  const g = findGame(res, req.query.gameId);
  if (g) ok(res, { gameId: g.gameId, time: mmss(g.left), type: g.phase });
});

// Oldest first, so the clients read the latest at the end (index 4 of five, index 9 of ten).
api.get('/lastfiveresult', (req, res) => {
  const g = findGame(res, req.query.gameId);
  if (g) ok(res, { data: g.results.slice(-5).map((r) => drawOut(g, r)) });
});

api.get('/lastresults', (req, res) => {
  const g = findGame(res, req.query.gameId);
  if (g) ok(res, { data: g.results.slice(-10).map((r) => drawOut(g, r)) });
});

// The latest settled draw: this round's from 3 s left on, else the last round's.
api.get('/winresult', (req, res) => {
  const g = findGame(res, req.query.gameId);
  if (g) ok(res, { data: g.results.slice(-1).map((r) => drawOut(g, r)) });
});

api.get('/checkwheel', (req, res) => {
  const g = findGame(res, req.query.gameId);
  if (g) ok(res, { random: g.results[g.results.length - 1].randomvalue });
});

// The draw of the last settled round this user bet in.
api.get('/getlastwinnumber', (req, res) => {
  const c = find(res, req.query.userId, req.query.gameId);
  if (!c) return;
  const r = c.g.results.filter((x) => x.wins && c.u._id in x.wins).pop();
  if (!r) return fail(res, 'No Win Number found');
  ok(res, { drawno: r.drawno, random: r.randomvalue });
});

api.get('/win', (req, res) => {
  const c = find(res, req.query.id, req.query.gameId);
  if (c) ok(res, { winamount: pending(c.u, c.g) });
});

api.post('/take', (req, res) => {
  const c = find(res, req.body.id, req.body.gameId);
  if (!c) return;
  const taken = pending(c.u, c.g);
  c.u.balance += taken;
  c.u.pending[c.g.gameId] = 0;
  ok(res, { message: `Took ${taken} points`, winamount: taken, updatedBalance: c.u.balance });
});

// ---- Bets ----
api.post('/createbet', (req, res) => {
  const { userId, gameId, totalBet, draws } = req.body;
  const c = find(res, userId, gameId);
  if (!c) return;
  const { u, g } = c;
  const total = Number(totalBet);
  if (!(total > 0) || !Array.isArray(draws) || draws.length === 0) return fail(res, 'Invalid bet');
  if (g.gameName !== BINGO && (g.phase !== 'bet' || g.round.settled)) return fail(res, 'Betting is closed');
  let entries;
  let fromWin = 0;
  if (g.gameName === SEVEN) {
    // One side per bet, staked with totalBet; a bet of an untaken win (the client then sends the
    // win as totalBet) is paid out of that pending win first.
    const label = draws[0].label || draws[0].drawno;
    if (label !== '7up' && label !== '7down') return fail(res, 'Unknown bet label');
    entries = [{ label, qty: total }];
    fromWin = Math.min(pending(u, g), total);
  } else {
    entries = draws.map((d) => ({ drawno: Number(d.drawno), label: d.label, qty: Number(d.drawqty) || 0 }));
  }
  if (total - fromWin > u.balance) return fail(res, 'Insufficient balance');
  u.pending[g.gameId] = pending(u, g) - fromWin;
  u.balance -= total - fromWin;
  if (g.gameName === BINGO) g.tickets.push({ _id: newId(), userId, entries, resultId: null });
  else (g.round.bets[userId] = g.round.bets[userId] || []).push(...entries);
  ok(res, { message: 'Bet placed' });
});

// This round's bets of the user, one row per number (or per side in 7 Up 7 Down), with the
// previous round's draw.
api.get('/getBetData', (req, res) => {
  const c = find(res, req.query.userId, req.query.gameId);
  if (!c) return;
  const { u, g } = c;
  const prev = g.results.filter((r) => r._id !== g.round.id).pop();
  const rows = {};
  for (const e of (g.phase === 'bet' && g.round.bets[u._id]) || []) {
    const key = g.gameName === SEVEN ? e.label : String(e.drawno);
    rows[key] = rows[key] || { _id: key, label: e.label, sumDrawQty: 0, resultDrawno: prev ? String(prev.drawno) : '', resultBooster: prev ? String(prev.booster) : '' };
    rows[key].sumDrawQty += e.qty;
  }
  ok(res, { winBalance: pending(u, g), data: Object.values(rows) });
});

// ---- Bingo: the player's own draw ----
api.get('/startResult', (req, res) => {
  const c = find(res, req.query.userId, req.query.gameId);
  if (!c) return;
  const { u, g } = c;
  const open = g.tickets.filter((t) => t.userId === u._id && !t.resultId);
  if (open.length === 0) return fail(res, 'No bet to draw');
  const numbers = [];
  while (numbers.length < 5) {
    const n = int(1, g.rule.numbers);
    if (!numbers.includes(n)) numbers.push(n);
  }
  const draw = { _id: newId(), userId: u._id, drawresults: numbers, booster: int(1, 5) === 1 ? 2 : 1 };
  const spots = {};
  for (const t of open) {
    t.resultId = draw._id;
    for (const e of t.entries) {
      const hit = numbers.includes(e.drawno) ? e.qty * g.rule.pay * draw.booster : 0;
      spots[e.label] = (spots[e.label] || 0) + hit;
    }
  }
  const boxesWin = Object.entries(spots)
    .map(([label, win]) => ({ boxName: String(label), winAmount: String(Math.floor(win)) }))
    .filter((b) => b.winAmount !== '0');
  g.results.push(draw);
  addPending(u, g, boxesWin.reduce((sum, b) => sum + Number(b.winAmount), 0));
  ok(res, { boxesWin });
});

api.get('/winresultbyuser', (req, res) => {
  const c = find(res, req.query.userId, req.query.gameId);
  if (!c) return;
  const r = c.g.results.filter((x) => x.userId === c.u._id).pop();
  if (!r) return fail(res, 'No result found');
  ok(res, { data: [bingoOut(r)] });
});

// Newest first: the user's own draws, and the seeded ones that belong to nobody.
api.get('/resultbyuser', (req, res) => {
  const c = find(res, req.query.id, req.query.gameId);
  if (c) ok(res, { resultData: c.g.results.filter((r) => !r.userId || r.userId === c.u._id).slice(-10).reverse().map(bingoOut) });
});

// The user's last Bingo bet, grouped by bet spot label.
api.get('/bingopreviousdata', (req, res) => {
  const c = find(res, req.query.userId, req.query.gameId);
  if (!c) return;
  const t = c.g.tickets.filter((x) => x.userId === c.u._id).pop();
  const r = t && c.g.results.find((x) => x._id === t.resultId);
  const data = {};
  for (const e of t ? t.entries : []) {
    (data[e.label] = data[e.label] || []).push({ _id: t._id, drawno: String(e.drawno), sumDrawQty: e.qty, resultDrawno: r ? r.drawresults.join('-') : '' });
  }
  ok(res, { data });
});

// Big/Small: the client sets the pending win to double it (a win) or to 0 (a loss).
api.post('/updateamountbyuser', (req, res) => {
  const { userId, gameId, amount } = req.body;
  const c = find(res, userId, gameId);
  if (!c) return;
  const value = Number(amount);
  if (!(value >= 0) || value > 2 * pending(c.u, c.g)) return fail(res, 'Invalid amount');
  c.u.pending[c.g.gameId] = value;
  ok(res, { winamount: value });
});

// ---- Socket.IO ----
const server = http.createServer(app);
const io = new Server(server);
function payload(p) {
  try {
    return (typeof p === 'string' ? JSON.parse(p) : p) || {};
  } catch {
    return {};
  }
}

io.on('connection', (socket) => {
  // timerData {adminId, gameId}: from now on this socket gets that game's timer ticks only.
  socket.on('timerData', (p) => {
    const { gameId } = payload(p);
    for (const room of socket.rooms) if (room !== socket.id) socket.leave(room);
    if (gameById(gameId)) socket.join(gameId);
  });
  // winAmount {userId, gameId}: the latest settled round's card and this user's win in it.
  socket.on('winAmount', (p) => {
    const { userId, gameId } = payload(p);
    const g = gameById(gameId);
    const r = g && g.results[g.results.length - 1];
    if (r) socket.emit('winAmount', { gameId, result: String(r.drawno), winAmount: (r.wins && r.wins[userId]) || 0 });
  });
});

setInterval(() => games.forEach(tick), 1000);
server.listen(PORT, '127.0.0.1', () => console.log(`game server stand-in: http://127.0.0.1:${PORT}${BASE}`));
