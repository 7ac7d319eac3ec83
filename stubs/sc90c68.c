/*
 * sc90c68.c - stand-in for the SC90C streamline-curvature throughflow solver DLL (sc90c68.dll).
 *
 * The real solver cannot be had, and a whole one would outgrow all its callers. This is a plain
 * stand-in, written from what AFDCore's throughflow class writes and reads, so that Fan.Design()
 * and Fan.Analysis() run. It does no streamline curvature: it marches a simple throughflow from
 * plane to plane on 5 streamlines at 0, 25, 50, 75 and 100 % span, and computes every number it
 * writes from its input files.
 *
 * VB_SC90CDU reads sc90.fil in the current directory (the .geo, .con, .air, .out, .hst and .plt
 * names, and in design mode a seventh, the .aor), then the .geo, .con and .air files; it writes
 * the .plt, in design mode the .aor, and its log to the .hst. It writes no .out listing.
 *
 * The model:
 * - axial velocity from continuity with the local density, uniform across a plane, found by
 *   relaxed substitution with the .con's ERRM, MAXCYC and RLXFAC; radial velocity is not modelled;
 * - through ducts each streamline keeps its total temperature, total pressure and r*Cw;
 * - a row sets its exit swirl: in design mode from RELA (the exit flow angle for IGV and OGV, the
 *   total-pressure ratio to inlet for the rotor), in analysis mode from BET2B and the deviation;
 * - incidence i = inlet flow angle - BET1B; in design mode BET1B = inlet flow angle - (DINC + BINCSS);
 * - deviation (exit flow angle - BET2B) = -m/sqrt(sigma)*(BET2B - BET1B) + 0.1*(i - BINCSS) + ADDEV,
 *   Carter's rule with m = 0.23*(2*XFCHRD)^2 and solidity sigma = chord*NBLDES/(2*pi*r);
 * - rotor work by Euler's equation, cp*dTt = U2*Cw2 - U1*Cw1;
 * - loss coefficient w = 0.012 + 0.15*DF^2 on Lieblein's diffusion factor
 *   DF = 1 - V2/V1 + |Vw1 - Vw2|/(2*sigma*V1) (relative velocities in the rotor): the total pressure
 *   (relative total pressure in the rotor) falls by w times the inlet dynamic head Pt1 - Ps1.
 *
 * Angles follow Fan.Meanline: rotor angles relative to the blade, from axial and positive,
 * beta = atan((U - Cw)/Cx); stator angles are absolute flow angles, alpha = atan(Cw/Cx).
 * On a missing or unreadable input, or a plane that chokes, the reason goes to the .hst
 * (to SC90C.log while sc90.fil is unread), no .plt is written and ZCODE is non-zero.
 */

#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NP 12	/* planes */
#define NS 5	/* streamlines, blade elements */
#define NR 3	/* blade rows */
#define LINE 1024
#define DEG (180.0 / M_PI)

/* Columns of the .plt plane rows */
enum { XF, RF, FSPAN, C, CAX, CRAD, CW, MN, ALPHA, PT, PS, TT, TS, BETB, INC, DEHAL, DEQ, DF,
	DEVN, LOSS, LOAD, PHI, ETA, U, PREL, TREL, BETA, MREL, NCOL };

static const char *colname[NCOL] = { "XF", "RF", "FSPAN", "C", "CAX", "CRAD", "CW", "MN", "ALPHA",
	"PT", "PS", "TT", "TS", "BETABLADE", "INC", "DEHAL", "DEQ", "DF", "DEVN", "LOSS", "LOAD", "PHI",
	"ETA", "U", "PREL", "TREL", "BETA", "MREL" };

/* What ReadPltFile reads for each plane type, after the streamline number */
static const int duct_cols[] = { XF, RF, FSPAN, C, CAX, CRAD, CW, MN, ALPHA, PT, PS, TT, TS, -1 };
static const int statorle_cols[] = { XF, RF, FSPAN, C, CAX, CRAD, CW, MN, ALPHA, BETB, PT, PS, TT, TS,
	INC, -1 };
static const int statorte_cols[] = { XF, RF, FSPAN, C, CAX, CRAD, CW, MN, ALPHA, BETB, PT, PS, TT, TS,
	DEHAL, DEQ, DF, DEVN, LOSS, LOAD, PHI, ETA, -1 };
static const int rotorle_cols[] = { XF, RF, FSPAN, C, CAX, CRAD, CW, MN, ALPHA, PT, PS, TT, TS, INC,
	U, PREL, TREL, BETA, BETB, MREL, -1 };
static const int rotorte_cols[] = { XF, RF, FSPAN, C, CAX, CRAD, CW, MN, ALPHA, PT, PS, TT, TS,
	DEHAL, DEQ, DF, DEVN, LOSS, U, PREL, TREL, BETA, BETB, MREL, -1 };

typedef struct {
	int plane;		/* I: 1-based plane of the trailing edge */
	int nloss, ndm;
	double awb, addev, pldfac;
	int nbldes;
	double tcbysp;
	double el[NS][9];	/* the element columns as the .air gives them */
	int rotor;
	/* results per element */
	double bet1b[NS], bet2b[NS], chord[NS], inc[NS], iref[NS], devn[NS], df[NS], deq[NS], dehal[NS],
		loss[NS];
} row_t;

static FILE *hst;
static int design;
static char names[7][LINE];

/* .geo */
static int nplanes;
static double xh[NP], xs[NP], rh[NP], rs[NP];
static int ptype[NP], pflag[NP];

/* .con */
static double errm, relax;
static int maxcyc;

/* .air */
static char title[LINE];
static double run[13];	/* REVS STAGT STAGP ALPHA1 TURB1 TURB2 CP RGAS Q IBLEED JBLEED GAL CF */
static int ntype, iangle, nrows;
static row_t rows[NR];
static double flow, tail[4];	/* IQ1 IQ2 QFUNC QRELAX */
static int terow[NP], lerow[NP];

/* Flow field */
static double cpg, rgas, ex, omega;
static double rr[NP][NS], xx[NP][NS], cx[NP], cw[NP][NS], tt[NP][NS], pt[NP][NS], ts[NP][NS],
	ps[NP][NS], rho[NP][NS], wt[NP][NS];
static int cycles[NP];

static int fail(const char *fmt, ...)
{
	va_list ap;
	FILE *f = hst ? hst : fopen("SC90C.log", "w");

	if (f) {
		fprintf(f, "SC90C stand-in: run failed: ");
		va_start(ap, fmt);
		vfprintf(f, fmt, ap);
		va_end(ap);
		fprintf(f, "\n");
		if (f != hst)
			fclose(f);
	}
	return 1;
}

/* Next data line: skips blank lines and comment lines (first character C); returns the count of numbers */
static int dataline(FILE *f, double *v, int max)
{
	char line[LINE], *p, *end;
	int n;

	while (fgets(line, sizeof line, f)) {
		p = line + strspn(line, " \t\r\n");
		if (*p == '\0' || *p == 'C' || *p == 'c')
			continue;
		for (n = 0; n < max; n++) {
			v[n] = strtod(p, &end);
			if (end == p)
				break;
			p = end;
		}
		return n;
	}
	return -1;
}

static int read_fil(void)
{
	FILE *f = fopen("sc90.fil", "r");
	int n = 0;

	if (!f)
		return fail("cannot open sc90.fil");
	while (n < 7 && fgets(names[n], LINE, f)) {
		names[n][strcspn(names[n], " \t\r\n")] = '\0';
		if (names[n][0])
			n++;
	}
	fclose(f);
	if (n < 6)
		return fail("sc90.fil names %d files, 6 are needed", n);
	design = n == 7;
	return 0;
}

static int read_geo(const char *name)
{
	FILE *f = fopen(name, "r");
	char line[LINE];
	double v[8];
	int i;

	if (!f)
		return fail("cannot open geometry file %s", name);
	if (!fgets(line, sizeof line, f) || dataline(f, v, 2) < 2 || v[1] < 1 || v[1] > NP) {
		fclose(f);
		return fail("%s: no plane count of 1 to %d", name, NP);
	}
	nplanes = (int)v[1];
	for (i = 0; i < nplanes; i++) {
		if (dataline(f, v, 7) < 7) {
			fclose(f);
			return fail("%s: plane %d is not 'XHUB XSHROUD RHUB RSHROUD' and 3 flags", name, i + 1);
		}
		xh[i] = v[0];
		xs[i] = v[1];
		rh[i] = v[2];
		rs[i] = v[3];
		ptype[i] = (int)v[5];
		pflag[i] = (int)v[6];
		if (rs[i] <= rh[i]) {
			fclose(f);
			return fail("%s: plane %d has no annulus", name, i + 1);
		}
	}
	fclose(f);
	return 0;
}

static int read_con(const char *name)
{
	FILE *f = fopen(name, "r");
	char line[LINE];
	double v[12];

	if (!f)
		return fail("cannot open control file %s", name);
	if (!fgets(line, sizeof line, f) || dataline(f, v, 12) < 7) {
		fclose(f);
		return fail("%s: no 'IFIX IREE IAWBL IHSPS ERRM MAXCYC RLXFAC' line", name);
	}
	fclose(f);
	errm = v[4];
	maxcyc = (int)v[5];
	relax = v[6];
	return 0;
}

static int read_air(const char *name)
{
	FILE *f = fopen(name, "r");
	double v[13];
	int i, j, k, n;

	if (!f)
		return fail("cannot open blade row file %s", name);
	if (!fgets(title, sizeof title, f))
		goto bad;
	title[strcspn(title, "\r\n")] = '\0';
	if (dataline(f, run, 13) < 13 || dataline(f, v, 2) < 2)
		goto bad;
	ntype = (int)v[0];
	iangle = (int)v[1];
	for (nrows = 0;; nrows++) {
		if (dataline(f, v, 1) < 1)
			goto bad;
		if ((int)v[0] == 0)
			break;
		if (nrows == NR)
			goto bad;
		row_t *r = &rows[nrows];
		r->plane = (int)v[0];
		if (dataline(f, v, 5) < 5)
			goto bad;
		r->nloss = (int)v[0];
		r->ndm = (int)v[1];
		r->awb = v[2];
		r->addev = v[3];
		r->pldfac = v[4];
		if (r->nloss != NS || dataline(f, v, 2) < 2)
			goto bad;
		r->nbldes = (int)v[0];
		r->tcbysp = v[1];
		for (j = 0; j < NS; j++) {
			if (dataline(f, r->el[j], 9) < 9)
				goto bad;
		}
	}
	if (dataline(f, v, 5) < 5)
		goto bad;
	fclose(f);
	flow = v[0];
	for (k = 0; k < 4; k++)
		tail[k] = v[k + 1];

	/* A row's trailing edge is plane I, its leading edge the plane before it */
	for (i = 0; i < NP; i++)
		terow[i] = lerow[i] = -1;
	for (k = 0; k < nrows; k++) {
		n = rows[k].plane - 1;
		if (n < 1 || n >= nplanes || !((ptype[n] == 3 && ptype[n - 1] == 1) || (ptype[n] == 8 && ptype[n - 1] == 6)))
			return fail("%s: row I=%d has no leading and trailing edge planes in the .geo", name, rows[k].plane);
		rows[k].rotor = ptype[n] == 8;
		terow[n] = lerow[n - 1] = k;
		if (rows[k].nbldes < 1)
			return fail("%s: row I=%d has no blades", name, rows[k].plane);
	}
	if (flow <= 0 || run[1] <= 0 || run[2] <= 0 || run[6] <= run[7] || run[7] <= 0)
		return fail("%s: flow, inlet state or gas constants are not positive", name);
	return 0;
bad:
	fclose(f);
	return fail("%s: unreadable in design or analysis form", name);
}

/* Static state from total state and speed; density, or -1 when the speed is out of reach */
static double statics(double t0, double p0, double c2, double *t, double *p)
{
	*t = t0 - c2 / (2.0 * cpg);
	if (!(*t > 0))
		return -1;
	*p = p0 * pow(*t / t0, ex);
	return *p / (rgas * *t);
}

static double loss_of(double df)
{
	return 0.012 + 0.15 * df * df;
}

static double solidity(const row_t *r, double chord, double r1, double r2)
{
	return chord * r->nbldes / (M_PI * (r1 + r2));
}

/* Deviation for blade angles b1b, b2b at incidence inc; k is Carter's m/sqrt(sigma) */
static double deviation(const row_t *r, int j, double k, double b1b, double b2b, double inc)
{
	return -k * (b2b - b1b) + 0.1 * (inc - r->iref[j]) + r->addev;
}

/* Diffusion factor, de Haller number, equivalent diffusion ratio and loss of element j, from its inlet
 * (x1, w1) and exit (x2, w2) axial and whirl velocities in the blade's frame */
static void diffusion(row_t *r, int j, double sig, double x1, double w1, double x2, double w2)
{
	double v1 = hypot(x1, w1), v2 = hypot(x2, w2);

	r->df[j] = 1.0 - v2 / v1 + fabs(w1 - w2) / (2.0 * sig * v1);
	r->loss[j] = loss_of(r->df[j]);
	r->dehal[j] = v2 / v1;
	r->deq[j] = v1 / v2 * (1.12 + 0.61 * x1 * fabs(w1 - w2) / (sig * v1 * v1));
}

/* Rotor exit state for exit swirl c2w at axial velocity c2x; returns the exit total pressure */
static double rotor_exit(row_t *r, int i, int j, double c2x, double c2w, double *t2)
{
	int le = i - 1;
	double r1 = rr[le][j], r2 = rr[i][j], u1 = omega * r1, u2 = omega * r2;
	double w1w = u1 - cw[le][j], w1 = hypot(cx[le], w1w), w2w = u2 - c2w, w2 = hypot(c2x, w2w);
	double ttr1 = ts[le][j] + w1 * w1 / (2.0 * cpg), ptr1 = ps[le][j] * pow(ttr1 / ts[le][j], ex);
	double s2, ttr2, ptr2, sig = solidity(r, r->chord[j], r1, r2);

	*t2 = tt[le][j] + (u2 * c2w - u1 * cw[le][j]) / cpg;
	s2 = *t2 - (c2x * c2x + c2w * c2w) / (2.0 * cpg);
	ttr2 = s2 + w2 * w2 / (2.0 * cpg);
	diffusion(r, j, sig, cx[le], w1w, c2x, w2w);
	ptr2 = ptr1 * pow(ttr2 / ttr1, ex) - r->loss[j] * (ptr1 - ps[le][j]);
	if (!(s2 > 0) || !(ptr2 > 0))
		return -1;
	return ptr2 * pow(*t2 / ttr2, ex);
}

/* Exit state of row r at plane i, streamline j, for axial velocity c2x */
static void row_exit(row_t *r, int i, int j, double c2x)
{
	int le = i - 1;
	double *e = r->el[j], r1 = rr[le][j], r2 = rr[i][j], u1 = omega * r1, u2 = omega * r2;
	double b1, b2, k, sig, lo, hi, mid, t2;
	int n;

	r->chord[j] = design ? fabs(e[8]) : e[4];
	sig = solidity(r, r->chord[j], r1, r2);
	k = 0.23 * pow(2.0 * e[6], 2.0) / sqrt(sig);
	b1 = DEG * atan((r->rotor ? u1 - cw[le][j] : cw[le][j]) / cx[le]);
	if (design) {
		r->iref[j] = r->inc[j] = e[2] + e[3];
		r->bet1b[j] = b1 - r->inc[j];
	} else {
		r->iref[j] = e[8];
		r->bet1b[j] = e[2];
		r->bet2b[j] = e[3];
		r->inc[j] = b1 - r->bet1b[j];
	}

	if (!r->rotor) {
		b2 = design ? e[4] : r->bet2b[j] + deviation(r, j, k, r->bet1b[j], r->bet2b[j], r->inc[j]);
		cw[i][j] = c2x * tan(b2 / DEG);
		tt[i][j] = tt[le][j];
		diffusion(r, j, sig, cx[le], cw[le][j], c2x, cw[i][j]);
		pt[i][j] = pt[le][j] - r->loss[j] * (pt[le][j] - ps[le][j]);
	} else if (design) {
		/* Exit swirl that gives the exit total pressure RELA * STAGP, between no work and no relative swirl */
		lo = cw[le][j] * r1 / r2;
		hi = u2;
		for (n = 0; n < 60; n++) {
			mid = 0.5 * (lo + hi);
			if (rotor_exit(r, i, j, c2x, mid, &t2) < e[4] * run[2] * 1000.0)
				lo = mid;
			else
				hi = mid;
		}
		cw[i][j] = 0.5 * (lo + hi);
		b2 = DEG * atan((u2 - cw[i][j]) / c2x);
		pt[i][j] = rotor_exit(r, i, j, c2x, cw[i][j], &tt[i][j]);
	} else {
		b2 = r->bet2b[j] + deviation(r, j, k, r->bet1b[j], r->bet2b[j], r->inc[j]);
		cw[i][j] = u2 - c2x * tan(b2 / DEG);
		pt[i][j] = rotor_exit(r, i, j, c2x, cw[i][j], &tt[i][j]);
	}
	if (design)
		r->bet2b[j] = (b2 - k * r->bet1b[j] - r->addev) / (1.0 - k);
	r->devn[j] = b2 - r->bet2b[j];
}

/* Plane i: exit state of each streamline for axial velocity c, then continuity, until it converges */
static int solve_plane(int i)
{
	double c, cnew, mass, area, dr;
	int j, n;

	area = M_PI * (rs[i] * rs[i] - rh[i] * rh[i]);
	dr = (rs[i] - rh[i]) / (NS - 1);
	for (j = 0; j < NS; j++) {
		rr[i][j] = rh[i] + j * dr;
		xx[i][j] = xh[i] + j * (xs[i] - xh[i]) / (NS - 1);
		wt[i][j] = 2.0 * M_PI * rr[i][j] * dr * (j == 0 || j == NS - 1 ? 0.5 : 1.0);
	}
	c = i > 0 ? cx[i - 1] : flow * rgas * run[1] / (run[2] * 1000.0 * area);
	for (n = 1; n <= maxcyc; n++) {
		mass = 0;
		for (j = 0; j < NS; j++) {
			if (terow[i] >= 0) {
				row_exit(&rows[terow[i]], i, j, c);
			} else if (i == 0) {
				tt[i][j] = run[1];
				pt[i][j] = run[2] * 1000.0;
				cw[i][j] = c * tan(run[3] / DEG);
			} else {
				tt[i][j] = tt[i - 1][j];
				pt[i][j] = pt[i - 1][j];
				cw[i][j] = cw[i - 1][j] * rr[i - 1][j] / rr[i][j];
			}
			rho[i][j] = statics(tt[i][j], pt[i][j], c * c + cw[i][j] * cw[i][j], &ts[i][j], &ps[i][j]);
			if (!(pt[i][j] > 0) || !(rho[i][j] > 0))
				return fail("plane %d chokes: the flow of %g kg/s cannot pass", i + 1, flow);
			mass += wt[i][j] * rho[i][j] * c;
		}
		cx[i] = c;
		cnew = c * flow / mass;
		if (fabs(cnew - c) <= errm * c) {
			cycles[i] = n;
			return 0;
		}
		c += relax * (cnew - c);
	}
	return fail("continuity at plane %d did not converge in %d cycles: the flow of %g kg/s chokes",
		i + 1, maxcyc, flow);
}

/* Every column of plane i for streamline j; j == NS gives the mass average */
static void columns(int i, int j, double *v)
{
	int k, n;
	double m, col[NCOL];
	const row_t *r;

	memset(v, 0, NCOL * sizeof *v);
	if (j == NS) {
		for (m = 0, n = 0; n < NS; n++) {
			columns(i, n, col);
			for (k = 0; k < NCOL; k++)
				v[k] += wt[i][n] * rho[i][n] * col[k];
			m += wt[i][n] * rho[i][n];
		}
		for (k = 0; k < NCOL; k++)
			v[k] /= m;
		return;
	}
	v[XF] = xx[i][j];
	v[RF] = rr[i][j];
	v[FSPAN] = (double)j / (NS - 1);
	v[CAX] = cx[i];
	v[CW] = cw[i][j];
	v[C] = hypot(cx[i], cw[i][j]);
	v[MN] = v[C] / sqrt(cpg / (cpg - rgas) * rgas * ts[i][j]);
	v[ALPHA] = DEG * atan(cw[i][j] / cx[i]);
	v[PT] = pt[i][j] / 1000.0;
	v[PS] = ps[i][j] / 1000.0;
	v[TT] = tt[i][j];
	v[TS] = ts[i][j];
	v[U] = omega * rr[i][j];
	v[PHI] = v[U] > 0 ? cx[i] / v[U] : 0;
	v[LOAD] = v[U] > 0 ? cpg * (tt[i][j] - tt[0][j]) / (v[U] * v[U]) : 0;
	if (tt[i][j] > tt[0][j])
		v[ETA] = (pow(pt[i][j] / pt[0][j], 1.0 / ex) - 1.0) / (tt[i][j] / tt[0][j] - 1.0);
	v[BETA] = DEG * atan((v[U] - cw[i][j]) / cx[i]);
	v[TREL] = ts[i][j] + (cx[i] * cx[i] + (v[U] - cw[i][j]) * (v[U] - cw[i][j])) / (2.0 * cpg);
	v[PREL] = v[PS] * pow(v[TREL] / ts[i][j], ex);
	v[MREL] = v[MN] * hypot(cx[i], v[U] - cw[i][j]) / v[C];
	r = terow[i] >= 0 ? &rows[terow[i]] : lerow[i] >= 0 ? &rows[lerow[i]] : NULL;
	if (r && terow[i] >= 0) {
		v[BETB] = r->bet2b[j];
		v[DEHAL] = r->dehal[j];
		v[DEQ] = r->deq[j];
		v[DF] = r->df[j];
		v[DEVN] = r->devn[j];
		v[LOSS] = r->loss[j];
	} else if (r) {
		v[BETB] = r->bet1b[j];
		v[INC] = r->inc[j];
	}
}

/* Mass-averaged total pressure and temperature, mass flow, and axial force and torque of the row at plane i */
static void averages(int i, double *ptm, double *ttm, double *m, double *force, double *torque)
{
	double dm;
	int j;

	*ptm = *ttm = *m = *force = *torque = 0;
	for (j = 0; j < NS; j++) {
		dm = wt[i][j] * rho[i][j] * cx[i];
		*m += dm;
		*ptm += dm * pt[i][j];
		*ttm += dm * tt[i][j];
		if (i > 0) {
			*force += dm * (cx[i] - cx[i - 1]) + wt[i][j] * (ps[i][j] - ps[i - 1][j]);
			*torque += dm * (rr[i][j] * cw[i][j] - rr[i - 1][j] * cw[i - 1][j]);
		}
	}
	*ptm /= *m;
	*ttm /= *m;
}

static int write_plt(const char *name)
{
	FILE *f = fopen(name, "w");
	const int *cols;
	double v[NCOL], pt0, tt0, pt1, tt1, m, prc, fr = 0, tr = 0, fo = 0, to = 0, a, b;
	int i, j, k, n, igv = 0, ogv = 0;
	static const char *rowname[] = { "IGV", "ROTOR", "OGV" };

	if (!f)
		return fail("cannot write %s", name);
	fprintf(f, " SC90C stand-in throughflow results, %s mode\n", design ? "design" : "analysis");
	fprintf(f, " %s\n", title);
	fprintf(f, " PLANES %d  STREAMLINES %d  FLOW %.6g KG/S  REVS %.6g RPM\n", nplanes, NS, flow, run[0]);
	for (i = 0; i < nplanes; i++) {
		switch (ptype[i]) {
		case 1: cols = statorle_cols; break;
		case 3: cols = statorte_cols; break;
		case 6: cols = rotorle_cols; break;
		case 8: cols = rotorte_cols; break;
		default: cols = duct_cols; break;
		}
		fprintf(f, "C PLANE TYPE FLAG  (%d continuity cycles)\n", cycles[i]);
		fprintf(f, " %3d %3d %3d\n", i + 1, ptype[i], pflag[i]);
		fprintf(f, "C   J");
		for (k = 0; cols[k] >= 0; k++)
			fprintf(f, " %13s", colname[cols[k]]);
		fprintf(f, "\n");
		/* Ducts have a sixth row, the mass average */
		for (j = 0; j < (cols == duct_cols ? NS + 1 : NS); j++) {
			columns(i, j, v);
			if (j < NS)
				fprintf(f, " %4d", j + 1);
			else
				fprintf(f, "  AVG");
			for (k = 0; cols[k] >= 0; k++)
				fprintf(f, " %13.7g", v[cols[k]]);
			fprintf(f, "\n");
		}
		fprintf(f, cols == duct_cols ? "\n" : "\n\n");
	}

	/* Blade row input, one section per row */
	fprintf(f, " BLADE ROW INPUT\n");
	for (k = 0; k < nrows; k++) {
		const row_t *r = &rows[k];
		n = r->rotor ? 1 : (k == 0 ? 0 : 2);
		igv |= n == 0;
		ogv |= n == 2;
		fprintf(f, " ROW I=%d %s\n", r->plane, rowname[n]);
		fprintf(f, "  NBLDES %d\n", r->nbldes);
		fprintf(f, "C   J %13s %13s %13s %13s %13s\n", "BET1B", "BET2B", "CHORD", "INC", "DEVN");
		for (j = 0; j < NS; j++)
			fprintf(f, " %4d %13.7g %13.7g %13.7g %13.7g %13.7g\n", j + 1, r->bet1b[j], r->bet2b[j],
				r->chord[j], r->inc[j], r->devn[j]);
		if (r->rotor)
			averages(r->plane - 1, &a, &b, &m, &fr, &tr);
		else if (n == 2)
			averages(r->plane - 1, &a, &b, &m, &fo, &to);
	}

	averages(0, &pt0, &tt0, &m, &a, &b);
	averages(nplanes - 1, &pt1, &tt1, &m, &a, &b);
	prc = pt1 / pt0;
	fprintf(f, "\nC OVERALL PERFORMANCE\n");
	/* ReadPltFile takes this line with an OGV, or without any stator row */
	if (ogv || !igv)
		fprintf(f, " EXIT DUCT PLANE %d  PT %.7g KPA  TT %.7g K\n", nplanes, pt1 / 1000.0, tt1);
	fprintf(f, "C      FLOW         PRC       ETAAD      ETAPOL       POWER\n");
	fprintf(f, "C      KG/S           -           -           -           W\n");
	fprintf(f, " %11.7g %11.7g %11.7g %11.7g %11.7g\n", m, prc,
		(pow(prc, 1.0 / ex) - 1.0) / (tt1 / tt0 - 1.0), log(prc) / (ex * log(tt1 / tt0)),
		m * cpg * (tt1 - tt0));
	if (ogv) {
		fprintf(f, "\nC        FORCEROT   TORQUEROT    FORCEOGV   TORQUEOGV\n");
		fprintf(f, "C               N         N.M           N         N.M\n");
		fprintf(f, " FORCES %11.7g %11.7g %11.7g %11.7g\n", fr, tr, fo, to);
	}
	fclose(f);
	return 0;
}

/* The designed blading, in the form that the analysis .air takes */
static int write_aor(const char *name)
{
	FILE *f = fopen(name, "w");
	int j, k;

	if (!f)
		return fail("cannot write %s", name);
	fprintf(f, "Fan blading from SC90C stand-in design of %s\n", names[2]);
	fprintf(f, "C REVS STAGT STAGP ALPHA1 TURB1 TURB2 CP RGAS Q IBLEED JBLEED GAL CF\n");
	fprintf(f, " %.10g %.10g %.10g %.10g %.10g %.10g %.10g %.10g %.10g %d %d %.10g %.10g\n", run[0],
		run[1], run[2], run[3], run[4], run[5], run[6], run[7], run[8], (int)run[9], (int)run[10],
		run[11], run[12]);
	fprintf(f, "C NTYPE IANGLE\n %d %d\n", ntype, iangle);
	for (k = 0; k < nrows; k++) {
		const row_t *r = &rows[k];
		fprintf(f, "C I\n %d\n", r->plane);
		fprintf(f, "C NLOSS NDM AWB ADDEV PLDFAC\n %d %d %.10g %.10g %.10g\n", r->nloss, r->ndm, r->awb,
			r->addev, r->pldfac);
		fprintf(f, "C NBLDES TCBYSP\n %d %.10g\n", r->nbldes, r->tcbysp);
		fprintf(f, "C RATLE RATTE BET1B BET2B CHORD TOVERC XFCHRD RLE BINCSS\n");
		for (j = 0; j < NS; j++)
			fprintf(f, " %.10g %.10g %.10g %.10g %.10g %.10g %.10g %.10g %.10g\n", r->el[j][0],
				r->el[j][1], r->bet1b[j], r->bet2b[j], r->chord[j], r->el[j][5], r->el[j][6],
				r->el[j][7], r->iref[j]);
	}
	fprintf(f, "C I\n 0\n");
	fprintf(f, "C FLOW IQ1 IQ2 QFUNC QRELAX\n %.10g %d %d %.10g %.10g\n", flow, (int)tail[0], (int)tail[1],
		tail[2], tail[3]);
	fclose(f);
	return 0;
}

static int run_case(void)
{
	int i;

	if (read_fil())
		return 1;
	hst = fopen(names[4], "w");
	if (!hst)
		return fail("cannot write log file %s", names[4]);
	fprintf(hst, "SC90C stand-in: %s run of %s, %s, %s\n", design ? "design" : "analysis", names[0],
		names[1], names[2]);
	if (read_geo(names[0]) || read_con(names[1]) || read_air(names[2]))
		return 2;
	cpg = run[6];
	rgas = run[7];
	ex = cpg / rgas;
	omega = run[0] * M_PI / 30.0;
	for (i = 0; i < nplanes; i++) {
		if (solve_plane(i))
			return 3;
		fprintf(hst, "plane %2d: type %d, axial velocity %.6g m/s after %d continuity cycles\n", i + 1,
			ptype[i], cx[i], cycles[i]);
	}
	if (write_plt(names[5]) || (design && write_aor(names[6])))
		return 4;
	fprintf(hst, "wrote %s%s%s\n", names[5], design ? " and " : "", design ? names[6] : "");
	return 0;
}

/*
 * Entry point of sc90c68.dll. The solver takes its case from sc90.fil in the current directory;
 * IFP, LFP, UOPTIONS and LU carry nothing that this stand-in uses. ZCODE is 0 on success.
 */
void VB_SC90CDU(int *ifp, int *lfp, int *uOptions, int *lu, int *zcode)
{
	(void)ifp;
	(void)lfp;
	(void)uOptions;
	(void)lu;
	hst = NULL;
	*zcode = run_case();
	if (hst)
		fclose(hst);
	hst = NULL;
}
