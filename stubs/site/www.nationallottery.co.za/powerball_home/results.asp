<html>
<head><title>PowerBall results</title></head>
<body>
<h1>PowerBall results</h1>
<img src="images/power_balls/ball_7.gif" alt="7">
<img src="images/power_balls/ball_18.gif" alt="18">
<img src="images/power_balls/ball_23.gif" alt="23">
<img src="images/power_balls/ball_34.gif" alt="34">
<img src="images/power_balls/ball_41.gif" alt="41">
<img src="images/power_balls/power_12.gif" alt="12">
<table>
<tr><th>Division</th><th>Winners</th><th>Payout per winner</th></tr>
<tr><td>Div 1</td><td align="middle">0</td><td align="right">0.00&nbsp;</td></tr>
<tr><td>Div 2</td><td align="middle">1</td><td align="right">512,867.30&nbsp;</td></tr>
<tr><td>Div 3</td><td align="middle">12</td><td align="right">19,406.50&nbsp;</td></tr>
<tr><td>Div 4</td><td align="middle">388</td><td align="right">2,145.70&nbsp;</td></tr>
<tr><td>Div 5</td><td align="middle">1094</td><td align="right">1,027.80&nbsp;</td></tr>
<tr><td>Div 6</td><td align="middle">16783</td><td align="right">58.20&nbsp;</td></tr>
<tr><td>Div 7</td><td align="middle">22461</td><td align="right">31.40&nbsp;</td></tr>
<tr><td>Div 8</td><td align="middle">147902</td><td align="right">15.00&nbsp;</td></tr>
</table>
</body>
</html>
